/*
 * Keeps a camera as a position plus right, up and look axes, and moves and turns it from keyboard,
 * gamepad, mouse or an AnimationStudio track. It turns that state into view, view-projection and
 * frustum values. Look is stored pointing from the target back toward the camera, so forward
 * motion uses negative amounts. Callers set a lens with SetLens before relying on
 * ProjectionMatrix, then call Update, or BuildView directly, each frame. Only BuildView refreshes
 * ViewMatrix, ViewProj and Frustum and re-squares the axes, so changes made through LookAt, Place,
 * Walk, Pitch or Yaw do not reach the matrices until it runs.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using LGSE.Globals;
using LGSE.Helpers;
#endregion

namespace AO2
{
    public sealed class Camera
    {
        private float mFieldOfView;
        private float mAspect;
        private float mNearZ;
        private float mFarZ;
        private Vector3 mRight;
        private Vector3 mUp;
        /// <summary>
        /// Mouse movement since the previous UpdateMouse call, in pixels; only UpdateMouse reads
        /// and writes these four fields.
        /// </summary>
        private float mDeltaX;
        private float mDeltaY;
        private float mLastMouseX;
        private float mLastMouseY;
        private float mCameraVelocity = 0.015f; // units per millisecond

        /// <summary>
        /// When true, Update skips keyboard and gamepad input but still applies any animation and
        /// rebuilds the view.
        /// </summary>
        public bool isStatic;



        public Matrix ViewMatrix;
        public Matrix ProjectionMatrix;
        public Matrix ViewProj;
        public Vector3 Position;

        /// <summary>
        /// Starts as the frustum of an identity matrix and is replaced on every BuildView call.
        /// </summary>
        public BoundingFrustum Frustum = new BoundingFrustum(Matrix.Identity);

        public AnimationStudio Animation = new AnimationStudio();

       


        /// <summary>
        /// Unit length after BuildView; it points opposite the viewing direction, because LookAt
        /// sets it to position minus target.
        /// </summary>
        public Vector3 Look;

        public float FOV
        {
            get
            {
                return mFieldOfView;
            }
        }

        public float Aspect
        {
            get
            {
                return mAspect;
            }
        }

        public float NearZ
        {
            get
            {
                return mNearZ;
            }
        }

        public float FarZ
        {
            get
            {
                return mFarZ;
            }
        }

        public Vector3 Right
        {
            get
            {
                return mRight;
            }
            set
            {
                mRight = value;
            }
        }

        public Vector3 Up
        {
            get
            {
                return mUp;
            }
            set
            {
                mUp = value;
            }
        }


        /// <summary>
        /// Starts at the origin with identity matrices and a zero lens; ProjectionMatrix stays
        /// identity until SetLens is called.
        /// </summary>
        public Camera()
        {
            ViewMatrix = Matrix.Identity;
            ProjectionMatrix = Matrix.Identity;
            ViewProj = Matrix.Identity;

            mFieldOfView = 0.0f;
            mAspect = 0.0f;
            mNearZ = 0.0f;
            mFarZ = 0.0f;

            Position = new Vector3(0.0f, 0.0f, 0.0f);
            mRight = new Vector3(1.0f, 0.0f, 0.0f);
            mUp = new Vector3(0.0f, 1.0f, 0.0f);
            Look = new Vector3(0.0f, 0.0f, 1.0f);

            mDeltaX = 0.0f;
            mDeltaY = 0.0f;
            mLastMouseX = 0.0f;
            mLastMouseY = 0.0f;
        }
        /// <summary>
        /// Copies the matrices, lens and axes; mouse history, isStatic and Frustum keep their
        /// defaults, and Animation is a new instance from its field initializer.
        /// </summary>
        public Camera(Camera camera)
        {
            ViewMatrix = camera.ViewMatrix;
            ProjectionMatrix = camera.ProjectionMatrix;
            ViewProj = camera.ViewProj;

            mFieldOfView = camera.FOV;
            mAspect = camera.Aspect;
            mNearZ = camera.NearZ;
            mFarZ = camera.FarZ;

            Position = camera.Position;
            mRight = camera.Right;
            mUp = camera.Up;
            Look = camera.Look;
        }

        /// <summary>
        /// Places the camera at a certain position with a certain lookat point and up
        /// </summary>
        /// <param name="pos">Position of the camera</param>
        /// <param name="target">Target of camera</param>
        /// <param name="up">Up vector of the camera</param>
        public void LookAt(Vector3 pos, Vector3 target, Vector3 up)
        {
            // L runs from the target to the camera; right is up × L and the final up is L × right,
            // which makes the three axes perpendicular as long as up is not parallel to L;
            // BuildView normalizes them later.
            Vector3 L = pos - target;
            L = Vector3.Normalize(L);
            Vector3 R = Vector3.Cross(up, L);
            Vector3 U = Vector3.Cross(L, R);

            Position = pos;
            mRight = R;
            mUp = U;
            Look = L;
        }
        /// <summary>
        /// Places the camera at a certain position with a certain lookat point and generated up
        /// </summary>
        /// <param name="pos">Position of the camera</param>
        /// <param name="target">Target of camera</param>
        public void LookAt(Vector3 pos, Vector3 target)
        {
            Vector3 L = pos - target;
            L = Vector3.Normalize(L);
            Vector3 U, R;
            // A dot product under 0.5 in magnitude means the current up is more than 60 degrees
            // from the new look axis, so their cross product gives a usable right; otherwise the
            // current right is used to derive up instead, avoiding a near-zero cross product.
            if (Math.Abs(Vector3.Dot(mUp, L)) < 0.5f)
            {
                R = Vector3.Cross(mUp, L);
                U = Vector3.Cross(L, R);
            }
            else
            {
                U = Vector3.Cross(L, mRight);
                R = Vector3.Cross(U, L);
            }
            Position = pos;
            mRight = R;
            mUp = U;
            Look = L;
        }

        /// <summary>
        /// Sets the Lens of the Camera
        /// </summary>
        /// <param name="fov">Field of view</param>
        /// <param name="aspect">Aspect ratio</param>
        /// <param name="nearZ">Near clip distance</param>
        /// <param name="farZ">Far clip distance</param>
        public void SetLens(float fov, float aspect, float nearZ, float farZ)
        {
            mFieldOfView = fov;
            mAspect = aspect;
            mNearZ = nearZ;
            mFarZ = farZ;

            // XNA throws for a field of view outside (0, π) or for non-positive or inverted near
            // and far distances, and the lens fields above are already stored when that happens.
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspect, nearZ, farZ);

        }



        /// <summary>
        /// Unlike LookAt, look here is a direction rather than a target; right is the negated up ×
        /// look, that is look × up, and up is kept as given until BuildView re-derives it from look
        /// and right.
        /// </summary>
        public void Place(Vector3 pos, Vector3 look, Vector3 up)
        {
            Vector3 LookAxis = look;
            LookAxis.Normalize();
            Vector3 UpAxis = up;
            UpAxis.Normalize();
            Vector3 RightAxis = Vector3.Cross(UpAxis, LookAxis);
            RightAxis.Normalize();
            RightAxis = Vector3.Multiply(RightAxis, -1);
            Position = pos;
            mRight = RightAxis;
            mUp = UpAxis;
            Look = LookAxis;
        }

        /// <summary>
        /// Moves the camera forward / backward
        /// </summary>
        /// <param name="units">Units of movement</param>
        public void Walk(float units)
        {
            Position += Look * units;
        }
        /// <summary>
        /// Moves the camera upward / downward
        /// </summary>
        /// <param name="units">Units of movement</param>
        public void Fly(float units)
        {
            Position += mUp * units;
        }
        /// <summary>
        /// Straifs the camera leftward / rightward
        /// </summary>
        /// <param name="units">Units of movement</param>
        public void Strafe(float units)
        {
            // Only the horizontal part of right is used, so strafing keeps the camera at its
            // current height; the step is shorter when right has a vertical part.
            Position += new Vector3(mRight.X, 0.0f, mRight.Z) * units;
        }

        /// <summary>
        /// Pitches the camera at a certain angle
        /// </summary>
        /// <param name="angle">Angle</param>
        public void Pitch(float angle)
        {
            // Rotates about the camera's own right axis, so right is unchanged and only up and
            // look tilt.
            Matrix R = Matrix.CreateFromAxisAngle(mRight, angle);

            mUp = Vector3.Transform(mUp, R);
            Look = Vector3.Transform(Look, R);
        }
        /// <summary>
        /// Yaws the camera at a certain angle
        /// </summary>
        /// <param name="angle">Angle</param>
        public void Yaw(float angle)
        {
            // Turns about world Y rather than the camera's up, so right keeps whatever height
            // component it had and the turn stays level.
            Matrix R = Matrix.CreateRotationY(angle);

            mRight = Vector3.Transform(mRight, R);
            Look = Vector3.Transform(Look, R);
        }

        public void UpdateMouse(MouseState state, float units)
        {
            // Delta is previous minus current, so moving the mouse 10 pixels right yields a yaw of
            // -10 * units; the last position starts at zero, so the first call turns by the full
            // cursor coordinate.
            mDeltaX = mLastMouseX - state.X;
            mDeltaY = mLastMouseY - state.Y;

            mLastMouseX = state.X;
            mLastMouseY = state.Y;
            Yaw(mDeltaX * units);
            Pitch(mDeltaY * units); //Pitch up and down
        }



        /// <summary>
        /// Updates the Camera
        /// </summary>
        /// <param name="gameTime">Time</param>
        public void Update(GameTime gameTime)
        {
            // Movement is scaled by milliseconds, so at 60 fps (about 16.7 ms) the W key moves
            // 0.015 * 16.7 ≈ 0.25 units per frame.
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Animation writes the new position and look through the references, then Place
            // rebuilds the axes with a (0, -1, 0) up; player input below still applies on top
            // unless isStatic is set.
            if(Animation.Count > 0)
            {
                Animation.Update(gameTime, ref Position, ref Look);
                Place(Position, Look, new Vector3(0, -1, 0));
            }

            if (GameHelper.ControllingPlayer != null && !this.isStatic)
            {
                // W walks by a negative amount because Look points backward.
                if (InputState.CurrentKeyboardStates[(int)GameHelper.ControllingPlayer.Value].IsKeyDown(Keys.W))
                    Walk(-mCameraVelocity * time);
                if (InputState.CurrentKeyboardStates[(int)GameHelper.ControllingPlayer.Value].IsKeyDown(Keys.S))
                    Walk(mCameraVelocity * time);
                if (InputState.CurrentKeyboardStates[(int)GameHelper.ControllingPlayer.Value].IsKeyDown(Keys.A))
                    Strafe(-mCameraVelocity * time);
                if (InputState.CurrentKeyboardStates[(int)GameHelper.ControllingPlayer.Value].IsKeyDown(Keys.D))
                    Strafe(mCameraVelocity * time);

                // The right stick turns at up to 0.001 radians per millisecond on each axis, about
                // 0.017 per frame at 60 fps; the left stick moves at up to 0.01 units per
                // millisecond, slower than the keyboard's 0.015, and pushing it up walks forward.
                Pitch(InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Right.Y * time * 0.001f);
                Yaw(-(InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Right.X * time) * 0.001f);
                Walk(-(InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y * time) * 0.01f);
                Strafe(InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X * time * 0.01f);
            }

            // Runs on every update, whether or not input or animation changed anything.
            BuildView();
        }

        public void BuildView()
        {
            // Re-derives up from look × right, then right from up × look, so accumulated rotation
            // error cannot leave the axes skewed; look itself is only normalized.
            Look.Normalize();
            mUp = Vector3.Cross(Look, mRight);
            mUp.Normalize();
            mRight = Vector3.Cross(mUp, Look);
            mRight.Normalize();

            // Translation is the camera position projected on each axis and negated: at (0, 0, 10)
            // with look (0, 0, 1), z is -10, so the camera position lands at the view-space
            // origin.
            float x = -Vector3.Dot(mRight, Position);
            float y = -Vector3.Dot(mUp, Position);
            float z = -Vector3.Dot(Look, Position);

            // Axes go in columns because XNA multiplies row vectors by matrices, which puts the
            // translation in the fourth row.
            ViewMatrix.M11 = mRight.X;
            ViewMatrix.M21 = mRight.Y;
            ViewMatrix.M31 = mRight.Z;
            ViewMatrix.M41 = x;

            ViewMatrix.M12 = mUp.X;
            ViewMatrix.M22 = mUp.Y;
            ViewMatrix.M32 = mUp.Z;
            ViewMatrix.M42 = y;

            ViewMatrix.M13 = Look.X;
            ViewMatrix.M23 = Look.Y;
            ViewMatrix.M33 = Look.Z;
            ViewMatrix.M43 = z;

            ViewMatrix.M14 = 0.0f;
            ViewMatrix.M24 = 0.0f;
            ViewMatrix.M34 = 0.0f;
            ViewMatrix.M44 = 1.0f;

            // View comes first, then projection, in XNA's row-vector order; the frustum is built
            // from this product so it stays in step with the matrices.
            ViewProj = ViewMatrix * ProjectionMatrix;

            Frustum = new BoundingFrustum(ViewProj);
        }
    }
}

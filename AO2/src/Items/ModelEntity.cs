using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AO2.Items
{
    /// <summary>
    /// An entity drawn as the model it is named with, lit by BasicEffect through the game camera.
    /// Rotation is in radians (yaw Y, pitch X, roll Z).
    /// </summary>
    public class ModelEntity : Entity
    {
        string modelName;
        public Model model;
        Matrix[] transforms;

        public ModelEntity(string modelName)
        {
            this.modelName = modelName;
            isVisible = true;
        }

        public override void LoadContent(ContentManager content)
        {
            model = content.Load<Model>(modelName);
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        /// <summary>
        /// The entity's own placement: scale, then rotation, then translation.
        /// </summary>
        public Matrix World
        {
            get { return Matrix.CreateScale(Scale) * Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) * Matrix.CreateTranslation(Position); }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isVisible)
                DrawModel(Matrix.Identity, World);
        }

        /// <summary>
        /// Draws the model held by a bone (e.g. an avatar's hand), Position, Rotation and Scale
        /// being its offset from the bone.
        /// </summary>
        public void DrawModelAttachedToBone(Matrix bone)
        {
            DrawModelAttachedToBone(bone, 0);
        }

        /// <summary>
        /// As above, with the model's own bone gripBone as the grip that sits on the given bone.
        /// </summary>
        public void DrawModelAttachedToBone(Matrix bone, int gripBone)
        {
            DrawModel(Matrix.Invert(transforms[gripBone]), World * bone);
        }

        void DrawModel(Matrix grip, Matrix world)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * grip * world;
                    effect.View = Main.Camera.ViewMatrix;
                    effect.Projection = Main.Camera.ProjectionMatrix;
                }
                mesh.Draw();
            }
        }
    }
}

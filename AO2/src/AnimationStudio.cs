using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace AO2
{
    /// <summary>
    /// Animation studio is used to create a list of animations.
    /// To create an animation use Add(new Animate(1.0f,...));
    /// 
    /// The Update function updates the given Vector3 Position and Rotation objects.
    /// </summary>
	public class Animate
	{
        /// <summary>
        /// The time interval between current and next animation frame.
        /// </summary>
		public float AnimTime;

        /// <summary>
        /// The type of curve to use between frames.
        /// </summary>
		public AnimCurve AnimCurve;

        /// <summary>
        /// Start point of the current animation.
        /// </summary>
		public Vector3 StartPosition, StartRotation;

        /// <summary>
        /// End point of the current animation.
        /// </summary>
		public Vector3 EndPosition, EndRotation;

        /// <summary>
        /// Creates a new animation object. 
        /// This object is then used inside the animation studio.
        /// So use the studios animation adder: Add(Animate animate);
        /// </summary>
        /// <param name="animTime">The time between current and next animation frame.</param>
        /// <param name="animCurve">The type of curve to use between frames.</param>
        /// <param name="startPosition">The current position of the object being animated.</param>
        /// <param name="startRotation">The current rotation of the object being animated.</param>
        /// <param name="endPosition">The new position the object should move too.</param>
        /// <param name="endRotation">The rotation the object should move too.</param>
        public Animate(float animTime, AnimCurve animCurve, Vector3 startPosition, Vector3 startRotation, Vector3 endPosition, Vector3 endRotation)
		{
			// The argument order here is position pair, then rotation pair. The long Add overload
			// passes them in a different order and maps them itself.
			this.AnimTime = animTime;
			this.AnimCurve = animCurve;
			this.StartPosition = startPosition;
			this.EndPosition = endPosition;

			this.StartRotation = startRotation;
			this.EndRotation = endRotation;
		}
	}

    /// <summary>
    /// Animation studio is used to create a list of animations.
    /// To create an animation use Add(new Animate(1.0f,...));
    /// 
    /// The Update function updates the given Vector3 Position and Rotation objects.
    /// </summary>
    public class AnimationStudio
    {
        /// <summary>
        /// Is the studio enabled or is it done animating.
        /// Can also be used to enable/disable the reverse loop feature.
        /// </summary>
        public bool isEnabled = true;

        /// <summary>
        /// The current index in the animations list.
        /// </summary>
		public int iAnim = 0;

        /// <summary>
        /// Makes the animation studio go back and forth between the start and end points.
        /// Run them at AnimCurve of type: Linear.
        /// </summary>
		public bool isReverseLooping = false;  //will make the animation go in reverse
		
        /// <summary>
        /// Automatically resets the studio when it finishes animating.
        /// </summary>
        public bool isLooping = false;

        /// <summary>
        /// The animation curve type if you want to change it.
        /// </summary>
		public AnimCurve CurrentCurve
		{
			// These properties index the current animation, so they throw when the list is empty
			// or iAnim is out of range.
			get { return this.animations[iAnim].AnimCurve; }
			set { this.animations[iAnim].AnimCurve = value; }
		}

        /// <summary>
        /// The animation time between current and next animation frame, if you want to change it.
        /// </summary>
		public float AnimTime
		{
			get { return this.animations[iAnim].AnimTime; }
			set { this.animations[iAnim].AnimTime = value; }
		}

        /// <summary>
        /// The current animations start position.
        /// </summary>
        public Vector3 StartPosition
        {
            get { return this.animations[iAnim].StartPosition; }
        }
        
        /// <summary>
        /// The current animations end position.
        /// </summary>
        public Vector3 EndPosition
        {
            get { return this.animations[iAnim].EndPosition; }
        }

        /// <summary>
        /// The total amount of animations in the studio.
        /// </summary>
		public int Count
        {
            get { return this.animations.Count; }
        }

        /// <summary>
        /// The position that the previous animation ended up in that animation studio is going to start again only used for end of studio restart in most cases.
        /// This allows an infinitly repeating studio where the previous position is not always known.
        /// </summary>
		public Vector3 PreviousEndPositon
        {
            get
            {
                // At the first animation there is no previous one, so it returns the zero vector.
                if(this.iAnim > 0)
                    return this.animations[this.iAnim-1].EndPosition;
                else
                    return new Vector3();
            }
        }
        
        /// <summary>
        /// The rotation of the position that the previous animation ended up in that animation studio is going to start again only used for end of studio restart in most cases.
        /// This allows an infinitly repeating studio where the previous position is not always known.
        /// </summary>
		public Vector3 PreviousEndRotation
        {
            get
            {
                if(this.iAnim > 0)
                    return this.animations[this.iAnim-1].EndRotation;
                else
                    return new Vector3();
            }
        }

        /// <summary>
        /// Adds an animation to the studio using an animation variable.
        /// </summary>
        /// <param name="animTime">The time between current and next animation frame.</param>
        /// <param name="curveType">The type of curve to use between frames.</param>
        /// <param name="startPos">The current position of the object being animated.</param>
        /// <param name="endPos">The new position the object should move too.</param>
        /// <param name="startRotation">The current rotation of the object being animated.</param>
        /// <param name="endRotation">The rotation the object should move too.</param>
		public void Add(float animTime, AnimCurve curveType, Vector3 startPos, Vector3 endPos, Vector3 startRotation, Vector3 endRotation)
		{
			this.animations.Add(new Animate(animTime, curveType, startPos, startRotation, endPos, endRotation));
		}

        /// <summary>
        /// Adds an animation to the studio using an animation variable.
        /// </summary>
        /// <param name="animTime">The time between current and next animation frame.</param>
        /// <param name="curveType">The type of curve to use between frames.</param>
        /// <param name="endPos">The new position the object should move too.</param>
        /// <param name="endRotation">The rotation the object should move too.</param>
        public void Add(float animTime, AnimCurve curveType, Vector3 endPos, Vector3 endRotation)
		{
			// Chains from the last animation's end point, so at least one animation must already
			// have been added.
			this.animations.Add(new Animate(animTime, curveType,
				this.animations[this.Count-1].EndPosition, 
				this.animations[this.Count-1].EndRotation, endPos, endRotation));
		}

        public void Printout()
        {
            for (int i = 0; i < this.animations.Count; i++)
            {
                // The labels say scale and rotate, but the values printed are the start and end
                // positions.
                System.Diagnostics.Debug.WriteLine(i.ToString() + ": scale " + this.animations[i].StartPosition.ToString() + " rotate " + this.animations[i].EndPosition.ToString());
            }
        }

        /// <summary>
        /// Resets the animation studio and disables it.
        /// </summary>
        public void Clear()
        {
			iAnim = 0;
			elapsedTime = 0.0f;
            isLooping = false;
            isReverseLooping = false;
            loopForward = true;                     //animation loop is going forward
			// A new list replaces the old one, so callers holding the old list keep their items.
			// The studio ends up disabled until Reset.
			animations.Clear();
			animations = new List<Animate>();       // Create list that contains animations
			isEnabled = false;                      // Disabled by default.
        }

        /// <summary>
        /// Resets the animation studio but still leaves it enabled.
        /// </summary>
		public void Reset()
        {
			iAnim = 0;
			elapsedTime = 0.0f;
			// Reset keeps the direction and loop flags, so a reverse-looping studio may restart
			// going backward.
			isEnabled = true;
        }

        /// <summary>
        /// Updates a given currentPosition and currentRotation with the studios 
        /// current animation.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="Position">The new position of the object being animated.</param>
        /// <param name="Rotation">The new rotation of the object being animated.</param>
		public void Update(GameTime gameTime, ref Vector3 Position, ref Vector3 Rotation)
		{
			if (!isEnabled)
			{
				return;
			}

			if (loopForward)
				elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
			else
				elapsedTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Only happens while playing backward. It steps to the previous animation and starts
            // at its end time.
            if (elapsedTime < 0.0f) //going backwards
			{
                iAnim--;                                    //back one animation now
                var backwards = 0;
                // The Count < iAnim test is never true for a valid index, so backwards always
                // stays 0.
                if (this.animations.Count < iAnim && iAnim > 0 && this.animations[iAnim].AnimCurve == AnimCurve.Curve)
                    backwards = backwards+1;
                if (iAnim >= backwards)
					elapsedTime = animations[iAnim].AnimTime;  //elapsed time is equal to end of animation
				// iAnim is now -1, having gone past the first animation. It is moved back to 0,
				// and the studio either turns around or stops.
				if (iAnim < backwards)    // if we are still at the previous iteration
				{
					iAnim++;									//add a new iteration back up to 0
                    if(isReverseLooping)
                    {
                        isEnabled = true; //animstudio is still enabled
                        loopForward = !loopForward; //looped backwards
                    }
                    else
                    {
                        isEnabled = false; //animstudio is no longer enabled
                    }
                    return;
				}
			}

            if (this.elapsedTime > this.animations[iAnim].AnimTime) //done with current animation.. Start the next
            {
                iAnim++; //go to next animation in the list

                int lastAnim = this.animations.Count - 1;
                // A Curve needs the animation after it, so a Curve at the end of the list is not played.
                if (iAnim < this.animations.Count && this.animations[iAnim].AnimCurve == AnimCurve.Curve)
                    lastAnim--;

                if (iAnim > lastAnim) //we are done
                {                    
                    if (isReverseLooping)
                    {
                        loopForward = !loopForward;        //change how the animation loop is going
                        // In reverse looping, the last animation is played again backward from its
                        // end.
                        iAnim--;                            //stay at 2nd from last animation
                    }
                    else // if isLooping.byHand
                    {
                        if (isLooping) // if loop by hand and last animation
                        {
                            isEnabled = true;
                        }
                        else // if isLoopingByHandFalse
                        {
                            isEnabled = false;  // Disable animation studio            
                        }
                        iAnim = 0; // Reset animation loop. 
						// It restarts at 0 whether looping or not. A non-looping studio returns
						// below and stays disabled on the first animation.
						elapsedTime = 0.0f; // reset elapsed time.
                    }
                    if (!isLooping)            // if animation should not be looped
                        return;                   // stop updating studio
                }
                // The leftover time past AnimTime is dropped, so each animation starts exactly at
                // 0, or at its end when the studio has turned to play backward.
                elapsedTime = loopForward ? 0.0f : animations[iAnim].AnimTime; // restart the animation
            }
			
			// Fraction of the current animation done, from 0 to 1. For example, 0.5 s into a 2 s
			// animation gives 0.25. An AnimTime of 0 gives infinity or NaN.
			transitionOffset = elapsedTime / (animations[iAnim].AnimTime);

            float linearOffset = MathHelper.Lerp(0.0f, 1.0f, elapsedTime/animations[iAnim].AnimTime);

            switch (animations[iAnim].AnimCurve)
            {
                case AnimCurve.Lerp:
                    Position.X = MathHelper.Lerp(animations[iAnim].StartPosition.X, animations[iAnim].EndPosition.X, transitionOffset);
                    Position.Y = MathHelper.Lerp(animations[iAnim].StartPosition.Y, animations[iAnim].EndPosition.Y, transitionOffset);
                    Position.Z = MathHelper.Lerp(animations[iAnim].StartPosition.Z, animations[iAnim].EndPosition.Z, transitionOffset);

                    Rotation.X = MathHelper.Lerp(animations[iAnim].StartRotation.X, animations[iAnim].EndRotation.X, transitionOffset);
                    Rotation.Y = MathHelper.Lerp(animations[iAnim].StartRotation.Y, animations[iAnim].EndRotation.Y, transitionOffset);
                    Rotation.Z = MathHelper.Lerp(animations[iAnim].StartRotation.Z, animations[iAnim].EndRotation.Z, transitionOffset);
                    break;

                case AnimCurve.Smooth:
                    Position.X = MathHelper.SmoothStep(animations[iAnim].StartPosition.X, animations[iAnim].EndPosition.X, transitionOffset);
                    Position.Y = MathHelper.SmoothStep(animations[iAnim].StartPosition.Y, animations[iAnim].EndPosition.Y, transitionOffset);
                    Position.Z = MathHelper.SmoothStep(animations[iAnim].StartPosition.Z, animations[iAnim].EndPosition.Z, transitionOffset);

                    Rotation.X = MathHelper.SmoothStep(animations[iAnim].StartRotation.X, animations[iAnim].EndRotation.X, transitionOffset);
                    Rotation.Y = MathHelper.SmoothStep(animations[iAnim].StartRotation.Y, animations[iAnim].EndRotation.Y, transitionOffset);
                    Rotation.Z = MathHelper.SmoothStep(animations[iAnim].StartRotation.Z, animations[iAnim].EndRotation.Z, transitionOffset);
                    break;

                case AnimCurve.SlowStart:
                    // Ease-in: the fraction squared, so 0.5 gives 0.25.
                    transitionOffset = (float)(System.Math.Pow(elapsedTime / animations[iAnim].AnimTime, 2.0));
                    Position.X = MathHelper.Lerp(animations[iAnim].StartPosition.X, animations[iAnim].EndPosition.X, transitionOffset);
                    Position.Y = MathHelper.Lerp(animations[iAnim].StartPosition.Y, animations[iAnim].EndPosition.Y, transitionOffset);
                    Position.Z = MathHelper.Lerp(animations[iAnim].StartPosition.Z, animations[iAnim].EndPosition.Z, transitionOffset);

                    Rotation.X = MathHelper.Lerp(animations[iAnim].StartRotation.X, animations[iAnim].EndRotation.X, transitionOffset);
                    Rotation.Y = MathHelper.Lerp(animations[iAnim].StartRotation.Y, animations[iAnim].EndRotation.Y, transitionOffset);
                    Rotation.Z = MathHelper.Lerp(animations[iAnim].StartRotation.Z, animations[iAnim].EndRotation.Z, transitionOffset);
                    break;

                case AnimCurve.SlowEnd:
                    // Ease-out: the fraction to the power 0.7, so 0.5 gives about 0.62.
                    transitionOffset = (float)(Math.Pow(elapsedTime / animations[iAnim].AnimTime, 0.7f));
                    Position.X = MathHelper.Lerp(animations[iAnim].StartPosition.X, animations[iAnim].EndPosition.X, transitionOffset);
                    Position.Y = MathHelper.Lerp(animations[iAnim].StartPosition.Y, animations[iAnim].EndPosition.Y, transitionOffset);
                    Position.Z = MathHelper.Lerp(animations[iAnim].StartPosition.Z, animations[iAnim].EndPosition.Z, transitionOffset);

                    Rotation.X = MathHelper.Lerp(animations[iAnim].StartRotation.X, animations[iAnim].EndRotation.X, transitionOffset);
                    Rotation.Y = MathHelper.Lerp(animations[iAnim].StartRotation.Y, animations[iAnim].EndRotation.Y, transitionOffset);
                    Rotation.Z = MathHelper.Lerp(animations[iAnim].StartRotation.Z, animations[iAnim].EndRotation.Z, transitionOffset);
                    break;

                case AnimCurve.Curve:
                    transitionOffset = MathHelper.SmoothStep(0.0f,1.0f,elapsedTime/animations[iAnim].AnimTime);
                    // Catmull-Rom needs a neighbour on each side, the previous start and the next
                    // end. A Curve cannot be the first animation without indexing out of range.
                    Position.X = MathHelper.CatmullRom(animations[iAnim-1].StartPosition.X, animations[iAnim].StartPosition.X
                        , animations[iAnim].EndPosition.X, animations[iAnim + 1].EndPosition.X, transitionOffset);

                    Position.Y = MathHelper.CatmullRom(animations[iAnim - 1].StartPosition.Y, animations[iAnim].StartPosition.Y
                        , animations[iAnim].EndPosition.Y, animations[iAnim + 1].EndPosition.Y, transitionOffset);

                    Position.Z = MathHelper.CatmullRom(animations[iAnim - 1].StartPosition.Z, animations[iAnim].StartPosition.Z
                        , animations[iAnim].EndPosition.Z, animations[iAnim + 1].EndPosition.Z, transitionOffset);

                    // Rotation on a curve is only eased linearly between this animation's own
                    // ends.
                    Rotation.X = MathHelper.Lerp(animations[iAnim].StartRotation.X, animations[iAnim].EndRotation.X, transitionOffset);
                    Rotation.Y = MathHelper.Lerp(animations[iAnim].StartRotation.Y, animations[iAnim].EndRotation.Y, transitionOffset);
                    Rotation.Z = MathHelper.Lerp(animations[iAnim].StartRotation.Z, animations[iAnim].EndRotation.Z, transitionOffset);
                    break;
            }
            // animSpeed is the eased fraction divided by the linear fraction, clamped to 0..1. For
            // SlowStart at 0.5 this gives 0.25 / 0.5 = 0.5.
            if (linearOffset > 0)
                animSpeed = MathHelper.Lerp(0.0f, 1.0f, transitionOffset) / linearOffset;
            else
                animSpeed = 0;
            if (animSpeed < 0)
                animSpeed = 0;
            if (animSpeed > 1)
                animSpeed = 1;
		}

		protected List<Animate> animations = new List<Animate>();
		protected float elapsedTime = 0.0f;
		protected float transitionOffset = 0.0f;
        protected float animSpeed;
        private bool loopForward = true;
	}
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using AO2.Items;

namespace AO2.Avatar
{
    /// <summary>
    /// A thrown smoke grenade that arcs, bounces on the ground and starts the smoke once it comes to rest
    /// </summary>
    class SmokeGrenade : ModelEntity
    {
        const float GRAVITY = 9.8f;

        #region fields
        Vector3 velocity = new Vector3(0.0f, 0.0f, 0.0f);
        float speed = 0.8f;

        Vector3 prevPos;
        float totalTimePassed = 0f;

        public bool bmoving;
        public bool isHit = false;
        Vector3 previousPosition;
        public bool isEnabled = false;


        #endregion

        /// <summary>
        /// Our smoke grenade
        /// </summary>
        /// <param name="filename">Model filename</param>
        public SmokeGrenade(string filename)
            : base(filename)
        {
            Position = new Vector3(0, 0, 100);
        }

        public void Reset()
        {

            isEnabled = false;
            speed = 0.6f;
        }


        /// <summary>
        /// Throw our smoke grenade
        /// </summary>
        /// <param name="position">The position we start</param>
        /// <param name="direction">The direction we're going in</param>
        
        public void Shoot(Vector3 position, Vector3 direction)
        {
            isEnabled = true;

            Position = position;
            // Every throw starts at the same height, whatever Y was passed in.
            Position.Y = 0.5f;
            Rotation = new Vector3();

            Start(direction, Position);
            isHit = false;

        }

        /// <summary>
        /// Updates the grenade's flight and bounces it
        /// when it reaches the ground
        /// </summary>
        /// <param name="gameTime">Timing values</param>
        public override void Update(GameTime gameTime)
        {
            if (isEnabled == false)
            {
                return;
            }

           

            if (bmoving == true)
            {
                ArchingFlight(gameTime);
                // Anything below 0.02 counts as touching the ground.
                if (Position.Y < 0.02f)
                {

                    bounce(Position - previousPosition, new Vector3(1.0f, -1.0f, 1.0f));
                }

                else
                {
                    // It spins only while in the air, at 150 per second.
                    Rotation.X += (float)gameTime.ElapsedGameTime.TotalSeconds * 150;
                }



                // The next bounce reads its incoming direction from the step between this position
                // and the following one.
                previousPosition = Position;
            }

            base.Update(gameTime);
            
        }

        public void bounce(Vector3 incomingDirection, Vector3 reflectionAxis)
        {
            // Multiplying by (1, -1, 1) flips only the vertical part of the travel since the last
            // frame, so the grenade keeps heading the same way across the ground but goes back up.
            Vector3 normalizedReflectionAxis = Vector3.Normalize(reflectionAxis * incomingDirection);

            // Each bounce costs 0.5 speed. Starting from 0.8 that gives 0.3 after the first bounce
            // and -0.2 after the second, where it stops; after Reset (0.6) it is 0.1, then -0.4.
            speed -= 0.5f;
            




            velocity = speed * normalizedReflectionAxis;
            // Restarting the clock makes the gravity drop build up from zero again on each new
            // arc.
            totalTimePassed = 0;

            // Once speed is used up, the rest position is handed to Main so the smoke starts
            // there.
            if (speed <= 0.0)
            {
                bmoving = false;
                Main.SmokeStartPosition = Position;
                Main.isSmokeEnabled = true;
            }
        }

        public void Start(Vector3 direction, Vector3 startPos)
        {
            isEnabled = true;

            velocity = new Vector3(0f);
            velocity = speed * Vector3.Normalize(direction);

            Position = startPos;
            bmoving = true;
            totalTimePassed = 0f;

        }

        
       

        private void ArchingFlight(GameTime timePassed)
        {
            prevPos = Position;


            // Milliseconds are scaled by 4096, so a 16 ms frame adds about 0.0039 to the fall
            // time.
            totalTimePassed = totalTimePassed + (timePassed.ElapsedGameTime.Milliseconds / (4 * 1024f));

            // A 16 ms frame moves the grenade by velocity times about 0.178.
            Position += velocity * (timePassed.ElapsedGameTime.Milliseconds / 90f);
            if (isHit)
            {
                Position.Y -= (0.5f * GRAVITY) * totalTimePassed * totalTimePassed; 
            }
            else
            {
                Position.Y -= 0.686f * totalTimePassed * totalTimePassed; 
            }
        }
        
        /// <summary>
        /// Draw the grenade, but only if it's enabled
        /// </summary>
        /// <param name="gameTime">Timing values</param>
        /// <param name="spriteBatch">SpriteBatch to use for drawing</param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isEnabled == false)
                return;

            base.Draw(gameTime, spriteBatch);
        }

        
        
    }
}

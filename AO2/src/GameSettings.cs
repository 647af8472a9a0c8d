/*
 * Holds the screen rectangle, 1280 by 720 at the origin, plus music and rumble switches that both
 * default to on.
 */
#region Using Statements
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AO2
{
    public class GameSettings
    {
        public Rectangle ScreenSize = new Rectangle(0, 0, 1280, 720);

        public bool Music = true;
        public bool Rumble = true;
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Talvitia
{
    /// <summary>
    /// GameObject representing every other drawn/played object.
    /// </summary>
    public class GameObject
    {
        /// <summary>
        /// Will this object appear in other rooms
        /// </summary>
        public bool persist = false;

        private Point pos;

        /// <summary>
        /// Layer this object is on
        /// </summary>
        public int layer = 0;

        /// <summary>
        /// This is mostly used when saving a game, so you can store each individual components of a diverse gameobject system.
        /// </summary>
        public string customString = "";

        /// <summary>
        /// Per-object callbacks; the game loop calls DUpdate each tick and DDraw each drawn frame,
        /// and skips them when null.
        /// </summary>
        protected internal Action DCreate;
        protected internal Action DDestroy;
        protected internal Action DUpdate;
        protected internal Action DDraw;
        public int X
        {
            get
            {
                return pos.X;
            }
            set
            {
                pos.X = value;
            }
        }

        public int Y
        {
            get
            {
                return pos.Y;
            }
            set
            {
                pos.Y = value;
            }
        }

        public Point position
            {
            get
            {
                return pos;
            }
            set
            {
                pos = value;
            }
        }

        public bool active = true;

        public GameObject()
        {
            persist = false;
            X = 0;
            Y = 0;
            // Requires a current room; creating an object with no room loaded throws.
            layer = Room.current.defaultSpriteLayer;
        }

        /// <summary>
        /// Destroy this object
        /// </summary>
        public void Kill()
        {
            Room.current.InstanceDestroy(this);
        }

       
    }
}

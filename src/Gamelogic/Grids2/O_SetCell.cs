/*
 * Tracks one grid tile's cannon placement: whether a cannon may be placed there, which cannon kind
 * it holds (EMPTY until SetType is called), and its look. Color and Sprite read and write the
 * SpriteRenderer on the same GameObject.
 */
using UnityEngine;
using NorvelixLibrary;

namespace Gamelogic.Grids2 {
    public class O_SetCell : TileCell {
        [SerializeField]
        private Color color;

        public bool IsSettable { get; set; }
        private Color sprite;
        public EnumList.CANNON_KIND cannonType = EnumList.CANNON_KIND.EMPTY;

        public void SetState(bool isSettable) {
            this.IsSettable = isSettable;
        }

        /// <summary>
        /// The kind and the sprite are set together so the tile shows the cannon it records.
        /// </summary>
        public void SetType(EnumList.CANNON_KIND cannonKind, Sprite cannonSprite) {
            this.cannonType = cannonKind;
            this.Sprite = cannonSprite;
        }

        public Color Color {
            get { return GetComponent<SpriteRenderer>().color; }
            set { GetComponent<SpriteRenderer>().color = value; }
        }

        public Sprite Sprite {
            get { return GetComponent<SpriteRenderer>().sprite; }
            set { GetComponent<SpriteRenderer>().sprite = value; }
        }
    }
}

using UnityEngine;

namespace View.Rooms
{
    /// <summary>
    /// Covers a rectangle (a floor or a wall, size in world units) with a sprite repeated every
    /// tileSize units, the pattern starting at tileAnchor plus offset (in tiles). UpdateAll works
    /// out the tiles after a change; off the engine nothing is drawn, so the sprite shown and the
    /// tile layout are what it keeps.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Tiled Sprite Renderer")]
    public class TiledSpriteRenderer : MonoBehaviour
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;
        public Vector2 tileAnchor = Vector2.zero;
        public float tileSize = 1f;

        Vector2 offset;

        /// <summary>
        /// The sprite the last UpdateAll laid out.
        /// </summary>
        public Sprite shownSprite { get; private set; }

        /// <summary>
        /// Tiles across and down (partly covered tiles count).
        /// </summary>
        public int columns { get; private set; }

        public int rows { get; private set; }

        /// <summary>
        /// Where in its tile the rectangle's corner falls (0..1 on each axis).
        /// </summary>
        public Vector2 patternShift { get; private set; }

        void Awake()
        {
            UpdateAll();
        }

        public void SetTiling(Vector2 size, Sprite sprite, Vector2 tileAnchor, Vector2 offset)
        {
            this.size = size;
            this.sprite = sprite;
            this.tileAnchor = tileAnchor;
            this.offset = offset;
            UpdateAll();
        }

        public void UpdateAll()
        {
            float tile = tileSize > 0f ? tileSize : 1f;
            Vector2 start = tileAnchor + offset;
            patternShift = new Vector2(Mathf.Repeat(start.x, 1f), Mathf.Repeat(start.y, 1f));
            columns = sprite != null ? Mathf.CeilToInt(size.x / tile + patternShift.x) : 0;
            rows = sprite != null ? Mathf.CeilToInt(size.y / tile + patternShift.y) : 0;
            shownSprite = sprite;
        }
    }
}

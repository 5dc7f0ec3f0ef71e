/*
 * Plays a burst of currency icons flying from a point to a target Transform for that currency.
 * Start builds a pool of 20 hidden Image objects for each of four icon types and pairs each type
 * with its target. AddFx takes up to 20 icons from that pool and places them at the start point.
 * It tweens each one to the target with a staggered start, fading it out just as it arrives. The
 * mouse overload first converts the cursor into this object's local space.
 */
using UnityEngine;
using Data;
using System.Collections.Generic;
using UnityEngine.UI;
using Core;

public enum UiFxSprite
{
    Coins,
    Bucks,
    Exps,
    Platinum,
}

namespace View.UI
{
    public class UiFx : MonoBehaviour
    {
        #region Equipment

        /// <summary>
        /// Pool size per icon type; larger counts passed to AddFx are cut down to this.
        /// </summary>
        const int MAX_SPRITE_COUNT = 20;

        public Transform coinsTarget;
        public Transform bucksTarget;
        public Transform expTarget;
        public Transform platinumTarget;

        public Camera cam;

        public Sprite spriteCoins;
        public Sprite spriteBucks;
        public Sprite spriteExp;
        public Sprite spritePlatinum;

        /// <summary>
        /// Filled in Start, so an AddFx call before Start finds no entry for the type and throws.
        /// </summary>
        Dictionary<UiFxSprite, CanvasGroup[]> sprites = new Dictionary<UiFxSprite, CanvasGroup[]>();
        Dictionary<UiFxSprite, Transform> targets = new Dictionary<UiFxSprite, Transform>();

        #endregion

        void Start()
        {
            // Sprites not set on the component fall back to the ones from Cost.
            if (spriteCoins == null)
                spriteCoins = Cost.GetSpriteCoins();
            if (spriteBucks == null)
                spriteBucks = Cost.GetSpriteBucks();
            if (spriteExp == null)
                spriteExp = Cost.GetSpriteExp();
            if (spritePlatinum == null)
                spritePlatinum = Cost.GetSprite(Data.PlayerProfile.ResourceType.Platinum);

            sprites.Add(UiFxSprite.Coins, CreateSprites(spriteCoins));
            sprites.Add(UiFxSprite.Bucks, CreateSprites(spriteBucks));
            sprites.Add(UiFxSprite.Exps, CreateSprites(spriteExp));
            sprites.Add(UiFxSprite.Platinum, CreateSprites(spritePlatinum));

            targets.Add(UiFxSprite.Coins, coinsTarget);
            targets.Add(UiFxSprite.Bucks, bucksTarget);
            targets.Add(UiFxSprite.Exps, expTarget);
            targets.Add(UiFxSprite.Platinum, platinumTarget);
        }

        public void AddFx(UiFxSprite type, int count)
        {
            AddFx(type, count, GetMousePos(), true);
        }

        /// <summary>
        /// isMouse means startPos is local to this transform, as GetMousePos returns it; otherwise
        /// it is a world position. A count of zero or less shows nothing.
        /// </summary>
        public void AddFx(UiFxSprite type, int count, Vector2 startPos, bool isMouse = false)
        {
            // Moving to the last sibling draws the icons above the other UI under the same parent.
            transform.SetAsLastSibling();

            CanvasGroup[] sprites = this.sprites[type];
            Transform target = targets[type];
            if (target == null)
            {
                Debug.LogErrorFormat("UiFx : {0} target == NULL", type);
                return;
            }

            float delay = 0.05f;

            if (count > MAX_SPRITE_COUNT)
                count = MAX_SPRITE_COUNT;

            for (int i = 0; i < count; i++)
            {
               

                // The same pooled objects are reused on each call, so a new call restarts icons
                // that are still flying, their old move and fade cancelled.
                CanvasGroup sprite = sprites[i];
                LeanTween.cancel(sprite.gameObject);
                sprite.gameObject.SetActive(true);
                RectTransform st = sprite.transform as RectTransform;
                if (isMouse)
                    st.localPosition = startPos;
                else
                    st.position = startPos;

                // Icon i starts 0.05 * i s late and flies for 0.5 s. Its fade starts at 0.45 +
                // 0.05 * i s and lasts 0.05 s, so it vanishes as it arrives. With count 3, the
                // third icon moves from 0.10 s to 0.60 s and fades from 0.55 s to 0.60 s.
                LeanTween.move(sprite.gameObject, target.position, 0.5f).setEase(LeanTweenType.easeInCubic).delay += delay * i;

                sprite.alpha = 1;
                LeanTween.alphaCanvas(sprite, 0, 0.05f).setEase(LeanTweenType.easeOutCubic).delay = 0.45f + delay * i;
            }
        }

        private Vector3 GetMousePos()
        {
            Vector2 mpos;
            // Converts the screen-space mouse position into this RectTransform's local space, seen
            // through cam.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, cam, out mpos);
            return new Vector3(mpos.x, mpos.y, 0);
        }


        #region Logic

        private CanvasGroup[] CreateSprites(Sprite sprite)
        {
            var result = new CanvasGroup[MAX_SPRITE_COUNT];
            for (int i = 0; i < MAX_SPRITE_COUNT; ++i)
                result[i] = CreateSpriteObject(sprite).GetComponent< CanvasGroup>();

            return result;
        }

        private GameObject CreateSpriteObject(Sprite sprite)
        {
            // A null sprite is only logged; the object is still created without a sprite.
            if (sprite == null)
            {
                Debug.LogError("Sprite is NULL");
            }

            var newSpriteObject = new GameObject("spriteObject", typeof (Image), typeof (CanvasGroup));
            var image = newSpriteObject.GetComponent<Image>();
            // Icons ignore raycasts so they never block clicks on the UI beneath them.
            image.raycastTarget = false;
            image.sprite = sprite;
            // Passing false keeps the local values, so each icon starts at this object's origin as
            // its child.
            newSpriteObject.transform.SetParent(transform, false);
            newSpriteObject.transform.localPosition = Vector3.zero;

            newSpriteObject.SetActive(false);

            return newSpriteObject;
        }

        #endregion
    }
}

/*
 * Preview scene for still images. Start spawns an image under the main canvas and shows image 0.
 * Update steps through images with Up/Down and through animation names with Right/Left, and Space
 * fires the selected name as an Animator trigger. imageIdx indexes both Parameter.GetImageById and
 * the imageFilepath list, and the size of that list bounds the wrap.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using ScriptEngine;

namespace ImageScene {
    public class Main : MonoBehaviour {
        GameObject canvas;
        GameObject imageObject;
        public Text imagename;
        public Text aniamtionname;
        int imageIdx;
        /// <summary>
        /// Set at the end of Start. Up/Down divide by it, so the image list must be non-empty.
        /// </summary>
        int imageIdxMax;
        int animIdx;
        string animation_title;
        public Transform mainCanvas;

        /// <summary>
        /// Used as Animator trigger names, so the prefab needs triggers with these exact names.
        /// </summary>
        string[] animations = new string[] {
            "FromBelow",
            "Vibrate",
            "Jump",
            "Weary",
            "Nod",
            "MoveLeft",
            "MoveRight",
            "Spark",
            "Heart"
        };

        void Start() {
            imageObject = (GameObject)Instantiate(Resources.Load("prefab/Image"), Vector3.zero, Quaternion.identity);
            imageObject.transform.SetParent(mainCanvas);
            imageObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            imageObject.transform.localScale = Vector3.one;
            imageObject.transform.SetSiblingIndex(0);
            ShowImage();
            imageObject.GetComponent<Image>().SetAlpha(1.0f);

            animation_title = animations[animIdx];
            aniamtionname.text = animation_title;

            imageIdxMax = Singleton<ParameterAccessor>.Instance().Get().imageFilepath.Count();
        }

        void ShowImage() {
            var i = imageObject.GetComponent<Image>();
            i.sprite = Parameter.GetImageById(imageIdx);
            var r = i.rectTransform;
            // Sizes the box to the sprite's own pixel dimensions.
            r.sizeDelta = new Vector2(i.sprite.rect.width, i.sprite.rect.height);
            imagename.text = Singleton<ParameterAccessor>.Instance().Get().imageFilepath[imageIdx];
        }

        void Update() {
            if(Input.GetKeyDown(KeyCode.UpArrow)) {
                // Wraps forward: with 5 images, index 4 becomes 0.
                imageIdx = (imageIdx + 1) % (imageIdxMax);
                ShowImage();
            } else if(Input.GetKeyDown(KeyCode.DownArrow)) {
                imageIdx = (imageIdx - 1) < 0 ? imageIdxMax - 1 : imageIdx - 1;
                ShowImage();
            } else if(Input.GetKeyDown(KeyCode.RightArrow)) {
                animIdx = (animIdx + 1) % (animations.Count());
                animation_title = animations[animIdx];
                aniamtionname.text = animation_title;
            } else if(Input.GetKeyDown(KeyCode.LeftArrow)) {
                animIdx = (animIdx - 1) < 0 ? animations.Count() - 1 : animIdx - 1;
                animation_title = animations[animIdx];
                aniamtionname.text = animation_title;
            } else if(Input.GetKeyDown(KeyCode.Space)) {
                // animation_title is updated together with the label, so Space always triggers the
                // name on screen.
                imageObject.GetComponent<Animator>().SetTrigger(animation_title);
            }
        }
    }
}

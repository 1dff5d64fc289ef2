/*
 * What the scripts load from Resources besides the data files: the prefabs (built again for every
 * Instantiate), the materials and the audio mixer. Also the small helpers the scene builders use.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host {
    public static class Prefabs {
        public static void Register() {
            World.RegisterPrefab("Prefab/SoundPlayer", SoundPlayer);
            World.RegisterPrefab("Prefab/Background", Background);
            World.RegisterPrefab("prefab/Image", Picture);
            World.RegisterPrefab("prefab/CharaImage", CharaImage);
            World.RegisterPrefab("prefab/Face", () => Face("Face"));
            World.RegisterPrefab("prefab/FaceParts", () => Face("FaceParts"));
            World.RegisterPrefab("prefab/Ruby", Ruby);
            World.RegisterPrefab("prefab/TextEffect", TextEffect);
            World.RegisterPrefab("Prefab/Particle/White", White);

            World.RegisterAsset("Material/Warp", new Material("Warp"));
            World.RegisterAsset("Material/Noise", new Material("Noise"));
            World.RegisterAsset("Material/Swirl", new Material("Swirl"));
            World.RegisterAsset("AudioMixer/AI_MixerAssets", new AudioMixer("Master", "Andloid"));
        }

        static GameObject SoundPlayer() {
            var root = Make.Go("SoundPlayer", null);
            Make.Go("SEPlayer", root.transform, typeof(AudioSource), typeof(Sound.SEPlayer));
            Make.Go("SysSEPlayer", root.transform, typeof(AudioSource));
            Make.Go("VoicePlayer", root.transform, typeof(AudioSource), typeof(Sound.VoicePlayer));
            return root;
        }

        static GameObject Background() {
            var image = Make.Add<Image>("Background", null);
            image.tag = "SEngine_Background";
            return image.gameObject;
        }

        // A picture of ShowImage and the image test scene: transparent until shown.
        static GameObject Picture() {
            var image = Make.Add<Image>("Image", null);
            image.SetAlpha(0f);
            Make.States(image.gameObject, "FromBelow", "Spark", "Heart", "FadeInOverWrite", "ScaleUpWidth",
                "Vibrate", "Jump", "Weary", "Nod", "MoveLeft", "MoveRight");
            return image.gameObject;
        }

        // A character: the body at the table's size with its face over it, transparent until shown.
        static GameObject CharaImage() {
            var chara = Make.Add<CanvasGroup>("CharaImage", null);
            chara.tag = "SEngine_CharaImage";
            chara.alpha = 0f;
            var animator = Make.States(chara.gameObject, "Normal", "Vibrate", "Vibrate2", "Nod", "Nod2", "Weary", "MoveLeft", "MoveRight",
                "FromBelow", "ScaleUpWidth", "ScaleUpHeight");
            animator.AddBehaviour(new Smb.Character());
            chara.gameObject.AddComponent<AnimateParameter>();
            var body = Make.Add<Image>("Body", chara.transform);
            body.rectTransform.sizeDelta = new Vector2(300f, 600f);
            Make.Add<Image>("Face", body.transform).rectTransform.sizeDelta = new Vector2(300f, 600f);
            return chara.gameObject;
        }

        static GameObject Face(string name) {
            var face = Make.Add<Image>(name, null);
            face.rectTransform.sizeDelta = new Vector2(300f, 600f);
            return face.gameObject;
        }

        static GameObject Ruby() {
            var ruby = Make.Add<ScriptEngine.Ruby>("Ruby", null, typeof(Text));
            ruby.tag = "SEngine_MessageRuby";
            return ruby.gameObject;
        }

        // One letter of MessageWithEffect, placed by its width.
        static GameObject TextEffect() {
            var text = Make.Add<Text>("TextEffect", null);
            text.rectTransform.sizeDelta = new Vector2(24f, 24f);
            Make.States(text.gameObject, "TextBig", "TextVibrate");
            return text.gameObject;
        }

        static GameObject White() {
            return Make.Go("White", null, typeof(Renderer), typeof(SortingLayer));
        }
    }

    // Small helpers for building objects in code.
    static class Make {
        // Length of every animator state the host registers.
        public const float kStateLength = 0.5f;

        // A new object with these components under parent (a root when parent is null).
        public static GameObject Go(string name, Transform parent, params Type[] components) {
            var go = new GameObject(name, components);
            if(parent != null) go.transform.SetParent(parent);
            return go;
        }

        // A new object with the other components and then T, which is returned.
        public static T Add<T>(string name, Transform parent, params Type[] others) where T : Component {
            return Go(name, parent, others).AddComponent<T>();
        }

        public static Text Label(string name, Transform parent, string text) {
            var label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        // A button [Image, Button] whose click calls action.
        public static Button Button(string name, Transform parent, Action action) {
            var button = Add<Button>(name, parent, typeof(Image));
            button.onClick.AddListener(() => action());
            return button;
        }

        // A button [Image, Button] whose pointer down calls action (the scripts' OnPointerDown...).
        public static Button PressButton(string name, Transform parent, Action action) {
            var button = Add<Button>(name, parent, typeof(Image));
            Trigger(button.gameObject, EventTriggerType.PointerDown, data => action());
            return button;
        }

        // An EventTrigger entry on go, with action as its listener when one is given.
        public static void Trigger(GameObject go, EventTriggerType type, Action<BaseEventData> action) {
            var trigger = go.GetComponent<EventTrigger>();
            if(trigger == null) trigger = go.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
            entry.eventID = type;
            if(action != null) entry.callback.AddListener(data => action(data));
            trigger.delegates.Add(entry);
        }

        // A blank sprite standing for art a script's field holds, named so `show` tells it apart.
        public static Sprite Blank(string name) {
            var texture = new Texture2D(1, 1);
            texture.name = name;
            return Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        }

        public static RectTransform Rect(Component component) {
            return (RectTransform)component.transform;
        }

        // An Animator with these states; a trigger of another name passes at once.
        public static Animator States(GameObject go, params string[] names) {
            var animator = go.AddComponent<Animator>();
            foreach(var name in names) {
                animator.AddState(name, kStateLength);
            }
            return animator;
        }

        public static AnimationEvent Event(float time, string functionName) {
            var e = new AnimationEvent();
            e.time = time;
            e.functionName = functionName;
            return e;
        }
    }
}

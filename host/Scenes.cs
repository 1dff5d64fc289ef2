/*
 * The scenes, built in code: each builder makes the root objects of one scene with the names,
 * tags, components, field links and event wiring that its scripts look up. Awake runs after a
 * builder returns, so the order of the lines below does not matter to the scripts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using ScriptEngine.Structures;
using Scene.Extra;
using Scene.Option;
using Scene.SaveLoad;
using Scene.Scenario;

namespace Host {
    public static class Scenes {
        // Fade times of the scene changes the scenes start themselves.
        const float kWipeTime = 0.5f;

        /// <summary>
        /// These names are the ones LoadScene and the command-line argument accept. Each maps to
        /// the builder below that makes that scene's roots.
        /// </summary>
        public static void Register() {
            World.RegisterScene("Logo", Logo);
            World.RegisterScene("Title", Title);
            World.RegisterScene("Scenario", Scenario);
            World.RegisterScene("SaveLoad", SaveLoad);
            World.RegisterScene("Option", Option);
            World.RegisterScene("Extra", Extra);
            World.RegisterScene("Staffroll", Staffroll);
            World.RegisterScene("Staffroll2", Staffroll2);
            World.RegisterScene("SoundTest", SoundTest);
            World.RegisterScene("CharacterScene", CharacterScene);
            World.RegisterScene("ImageScene", ImageScene);
        }

        // The camera of every scene; Camera.main finds it by its tag.
        static Camera MainCamera(params Type[] others) {
            // The other components are added before the Camera, as Make.Add does for every T;
            // Title's camera carries DisplayFollowMouse and BlurOptimized.
            var camera = Make.Add<Camera>("Main Camera", null, others);
            camera.tag = "MainCamera";
            return camera;
        }

        // The main script object, found both by its name and by its tag.
        static T MainScript<T>() where T : Component {
            var main = Make.Add<T>("MainScript", null);
            main.tag = "MainScript";
            return main;
        }

        // The scene's canvas. Its group takes no input until the main script's Enable(true), which
        // the Switcher sends when its fade in has ended.
        static CanvasGroup SceneCanvas() {
            // Only input is switched off here, and alpha is left as it is, so the scene is visible
            // but takes no input until enabled.
            var group = Make.Add<CanvasGroup>("Canvas", null, typeof(Canvas));
            group.interactable = false;
            group.blocksRaycasts = false;
            return group;
        }

        // The scene's canvas under the main script object, whose group takes no input (ComponentState)
        // until the Switcher sends Enable(true) when its fade in has ended.
        static Transform MainCanvas(Component main, out CanvasGroup group) {
            // Only blocksRaycasts is cleared here and interactable keeps its default. Because the
            // Canvas is a child of the main script object, this group governs every control under
            // it.
            group = main.gameObject.AddComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            main.gameObject.AddComponent<ComponentState>();
            return Make.Go("Canvas", main.transform, typeof(Canvas)).transform;
        }

        static Transform PlainCanvas() {
            return Make.Go("Canvas", null, typeof(Canvas)).transform;
        }

        static void Logo() {
            MainCamera();
            var main = MainScript<Scene.Logo.Main>();
            main.wipeInTime = kWipeTime;
            main.wipeOutTime = kWipeTime;
            // The logo is held for one second between the two wipes of kWipeTime each.
            main.waitSecond = 1f;

            // The Switcher is found by its SceneManager tag. Its child canvas holds a fully opaque
            // black panel covering the scene.
            var manager = Make.Add<Scene.Switcher>("SceneManager", null);
            manager.tag = "SceneManager";
            var panel = Make.Add<Image>("Panel", Make.Go("SceneManagerCanvas", manager.transform, typeof(Canvas)).transform);
            panel.color = new Color(0f, 0f, 0f, 1f);

            // This is an empty root named SoundPlayer with no components, separate from the
            // SoundPlayer prefab that Prefabs registers.
            Make.Go("SoundPlayer", null);
        }

        static void Title() {
            var camera = MainCamera(typeof(DisplayFollowMouse), typeof(BlurOptimized));
            var main = MainScript<Scene.Title.Main>();
            main.wipeInTime = kWipeTime;
            main.wipeOutTime = kWipeTime;
            // The blur is linked from the camera built two lines above, not added anew.
            main.blurOptimized = camera.GetComponent<BlurOptimized>();
            // The out argument fills main.mainCanvasGroup directly with the group MainCanvas adds
            // to the main script object.
            var canvas = MainCanvas(main, out main.mainCanvasGroup);

            main.titleImage = Make.Rect(Make.Add<Image>("TitleImage", canvas));
            var gears = Make.Go("Gears", canvas).transform;
            // Each call makes an Image named GearN under Gears. The speeds below alternate in
            // sign: odd gears get 10, 20, 15, 10 and even gears get −15, −10, −20, −15.
            Func<int, Transform> gear = n => Make.Add<Image>("Gear" + n, gears).transform;
            main.gear1 = gear(1); main.gear2 = gear(2); main.gear3 = gear(3); main.gear4 = gear(4);
            main.gear5 = gear(5); main.gear6 = gear(6); main.gear7 = gear(7); main.gear8 = gear(8);
            main.gear1Speed = 10f; main.gear2Speed = -15f; main.gear3Speed = 20f; main.gear4Speed = -10f;
            main.gear5Speed = 15f; main.gear6Speed = -20f; main.gear7Speed = 10f; main.gear8Speed = -15f;

            // Start shows the buttons (at once, or animated after the logo) and lets them take input.
            main.buttonCanvasGroup = Make.Add<CanvasGroup>("Buttons", canvas);
            // The group starts invisible and lets clicks through; interactable is left at its
            // default.
            main.buttonCanvasGroup.alpha = 0f;
            main.buttonCanvasGroup.blocksRaycasts = false;
            main.buttonParentRectTransform = Make.Rect(main.buttonCanvasGroup);
            var buttons = main.buttonCanvasGroup.transform;
            // The buttons keep this sibling order: Start, Load, Option, Extra, Quit.
            Make.Button("Start", buttons, main.TitleToScenario);
            Make.Button("Load", buttons, main.TitleToLoad);
            Make.Button("Option", buttons, main.TitleToOption);
            // Locked until a route is cleared; Start then shows it fully and lets it be pressed.
            var extra = Make.Button("Extra", buttons, main.TitleToExtra);
            // Both the Button and its Image are dimmed: interactable off and alpha 0.5, and
            // main.extra keeps the object for Start to change.
            extra.interactable = false;
            extra.GetComponent<Image>().SetAlpha(0.5f);
            main.extra = extra.gameObject;
            Make.Button("Quit", buttons, main.TitleToQuit);
        }

        static void Scenario() {
            MainCamera();
            var main = MainScript<Scene.Scenario.Main>();
            // The engine is found by its ScriptEngine tag. The Presentation is a plain object
            // whose fields are filled by the lines below after it is linked.
            var engine = Make.Add<ScriptEngine.Engine>("ScriptEngine", null);
            engine.tag = "ScriptEngine";
            var p = new Presentation();
            engine.presentation = p;

            // ImageCanvas must stay the first child: Scene.Scenario.Main tells a kept engine by it.
            var imageCanvas = Make.Add<Canvas>("ImageCanvas", engine.transform);
            // The children keep this order, ImageCanvas at index 0, OverlayCanvas at 1 and
            // InteractionCanvas at 2, which the ImageCanvas comment relies on.
            var overlayCanvas = Make.Add<Canvas>("OverlayCanvas", engine.transform).transform;
            var interactionCanvas = Make.Add<Canvas>("InteractionCanvas", engine.transform);
            main.mainCanvas = imageCanvas;
            main.systemCanvas = interactionCanvas;

            // ImagePanel gets an Animator with one state, Vibrate; any other trigger passes at
            // once.
            p.imagePanel = Make.States(Make.Go("ImagePanel", imageCanvas.transform), "Vibrate").gameObject;

            // The three message frames; Engine.Awake shows the one config.textOverlayType names.
            p.messageOverlayBackground = MessageOverlay("MessageOverlayBackground", overlayCanvas, out p.messageOnBackground);
            p.messageOverlayFrameWithImage = MessageOverlay("MessageOverlayFrameWithImage", overlayCanvas, out p.messageOnFrameWithImage);
            p.messageOverlayFrameWithName = MessageOverlay("MessageOverlayFrameWithName", overlayCanvas, out p.messageOnFrameWithName);
            // The name frame is the default overlay and message; the lines below still build all
            // three frames.
            p.messageOverlay = p.messageOverlayFrameWithName;
            p.message = p.messageOnFrameWithName;
            // The speaker name exists only in the name frame and the icon only in the image frame,
            // where it starts inactive.
            p.speaker = Make.Label("Speaker", p.messageOverlayFrameWithName.transform, string.Empty).gameObject;
            p.speakerIcon = Make.Add<Image>("SpeakerIcon", p.messageOverlayFrameWithImage.transform).gameObject;
            p.speakerIcon.SetActive(false);

            // The backlog stays active but transparent and lets clicks through until shown.
            var backlog = Make.Add<CanvasGroup>("BacklogOverlay", overlayCanvas, typeof(Image));
            backlog.alpha = 0f;
            backlog.blocksRaycasts = false;
            p.messageOverlayBacklog = backlog.gameObject;
            p.messageBacklog = Make.Label("Backlog", backlog.transform, string.Empty).gameObject;
            p.messageBacklog.tag = "UI_MessageBacklog";
            // The page controls are CanvasGroup and Image with no Button, so their presses arrive
            // only through the PointerDown triggers added at the end.
            var pagePrev = Make.Add<CanvasGroup>("PagePrev", backlog.transform, typeof(Image));
            var pageNext = Make.Add<CanvasGroup>("PageNext", backlog.transform, typeof(Image));
            p.messageHistoryPageButtonPrev = pagePrev.gameObject;
            p.messageHistoryPageButtonNext = pageNext.gameObject;

            // Wipe is the last child of OverlayCanvas, so it draws over the message frames and the
            // backlog, and it starts opaque black.
            var wipe = Make.Add<Image>("Wipe", overlayCanvas);
            wipe.color = new Color(0f, 0f, 0f, 1f);
            p.wipe = wipe.gameObject;

            // The array is indexed by the number of choices, so ifs[n] holds the group with n
            // buttons and slots 0 and 1 stay null. For example, n = 3 builds If3 with
            // Button1..Button3 whose ids are 1..3.
            var ifs = new CanvasGroup[5];
            for(var n = 2; n <= 4; n++) {
                ifs[n] = Make.Add<CanvasGroup>("If" + n, interactionCanvas.transform);
                ifs[n].alpha = 0f;
                ifs[n].interactable = false;
                ifs[n].blocksRaycasts = false;
                for(var id = 1; id <= n; id++) {
                    // Image and Button are added first and IfButton last; each button has a "Text"
                    // label child for its choice text.
                    var button = Make.Add<IfButton>("Button" + id, ifs[n].transform, typeof(Image), typeof(Button));
                    button.id = id;
                    Make.Label("Text", button.transform, string.Empty);
                }
                // The group is deactivated only after its buttons exist, so they are built under
                // it but start hidden.
                ifs[n].gameObject.SetActive(false);
            }
            p.if2 = ifs[2].gameObject;
            p.if3 = ifs[3].gameObject;
            p.if4 = ifs[4].gameObject;

            // The Interaction object is tagged UI_Interaction, and its own group starts with input
            // off, like the choice groups.
            var layer = Make.Add<Interaction>("Interaction", interactionCanvas.transform, typeof(CanvasGroup));
            layer.tag = "UI_Interaction";
            layer.GetComponent<CanvasGroup>().interactable = false;
            layer.GetComponent<CanvasGroup>().blocksRaycasts = false;
            p.userInteraction = layer.gameObject;
            layer.if2 = ifs[2];
            layer.if3 = ifs[3];
            layer.if4 = ifs[4];

            // Interaction.Awake adds the PointerDown listener itself.
            var display = Make.Go("Display", layer.transform);
            // This PointerDown entry has no listener; it only makes the entry exist. The second
            // Trigger call reuses the same EventTrigger, so Display ends with both entries, and
            // that trigger is what diplayEvent gets.
            Make.Trigger(display, EventTriggerType.PointerDown, null);
            Make.Trigger(display, EventTriggerType.Scroll, layer.OnScrollDisplay);
            layer.diplayEvent = display.GetComponent<EventTrigger>();

            // Both sets are built alike, but only the Android set's Skip and Auto are linked. They
            // are looked up by the child names SystemButtons gives them.
            layer.canvasGroupSystemStandalone = SystemButtons("SystemStandalone", layer);
            layer.canvasGroupSystemAndroid = SystemButtons("SystemAndroid", layer);
            layer.skipButton = layer.canvasGroupSystemAndroid.transform.Find("Skip").GetComponent<Button>();
            layer.autoButton = layer.canvasGroupSystemAndroid.transform.Find("Auto").GetComponent<Button>();

            layer.backlogPagePrev = pagePrev;
            layer.backlogPageNext = pageNext;
            // These are the page controls' only input paths, since they have no Button.
            Make.Trigger(pagePrev.gameObject, EventTriggerType.PointerDown, data => layer.OnPointerDownBacklogPagePrev());
            Make.Trigger(pageNext.gameObject, EventTriggerType.PointerDown, data => layer.OnPointerDownBacklogPageNext());
        }

        // A hidden frame [Image, CanvasGroup] with its message text.
        static GameObject MessageOverlay(string name, Transform parent, out GameObject message) {
            // All three frames share the UI_MessageOverlay tag and every message text shares
            // UI_Message. Each frame starts transparent and inactive.
            var overlay = Make.Add<CanvasGroup>(name, parent, typeof(Image));
            overlay.alpha = 0f;
            overlay.tag = "UI_MessageOverlay";
            message = Make.Label("Message", overlay.transform, string.Empty).gameObject;
            message.tag = "UI_Message";
            overlay.gameObject.SetActive(false);
            return overlay.gameObject;
        }

        // One set of the scenario's system buttons.
        static CanvasGroup SystemButtons(string name, Interaction layer) {
            // PressButton makes every action fire on pointer down rather than on click. All seven
            // buttons sit under one group tagged UI_SystemButton.
            var group = Make.Add<CanvasGroup>(name, layer.transform);
            group.tag = "UI_SystemButton";
            var t = group.transform;
            Make.PressButton("Save", t, layer.OnPointerDownSaveButton);
            Make.PressButton("Load", t, layer.OnPointerDownLoadButton);
            Make.PressButton("Skip", t, layer.OnPointerDownSkipButton);
            Make.PressButton("Auto", t, layer.OnPointerDownAutoButton);
            Make.PressButton("Config", t, layer.OnPointerDownConfigButton);
            Make.PressButton("Backlog", t, layer.OnPointerDownBacklogButton);
            Make.PressButton("HideOverlay", t, layer.OnPointerDownHideOverlayButton);
            return group;
        }

        static void SaveLoad() {
            MainCamera();
            var main = MainScript<Scene.SaveLoad.Main>();
            main.canvasGroup = SceneCanvas();
            // The two backgrounds are blank sprites named "save" and "load", so `show` can tell
            // which mode is displayed.
            main.backgroundSaveScene = Make.Blank("save");
            main.backgroundLoadScene = Make.Blank("load");

            var panel = Make.Add<Image>("Panel", main.canvasGroup.transform).transform;
            var pages = Make.Go("Pages", panel).transform;
            // Three page selectors are built, page1..page3, each with an Image.
            for(var n = 1; n <= 3; n++) {
                Make.Add<SelectPage>("page" + n, pages, typeof(Image));
            }

            var noData = Make.Blank("nodata");
            // Size 4 lets slots 1..3 match the names Data1..Data3; slot 0 stays null.
            var data = new SelectData[4];
            var index = new Text[4];
            for(var n = 1; n <= 3; n++) {
                // Each slot's children are in this order: Index, Thumbnail, Date, Title, Memo,
                // Lock, with the lock carrying SelectLock.
                data[n] = Make.Add<SelectData>("Data" + n, panel, typeof(CanvasGroup));
                var t = data[n].transform;
                index[n] = Make.Label("Index", t, string.Empty);
                data[n].thumbnail = Make.Add<Image>("Thumbnail", t);
                data[n].date = Make.Label("Date", t, string.Empty);
                data[n].title = Make.Label("Title", t, string.Empty);
                data[n].memo = Make.Add<InputField>("Memo", t);
                data[n].locks = Make.Add<Image>("Lock", t, typeof(SelectLock));
                // One "nodata" sprite is shared by all three slots.
                data[n].noDataSprite = noData;
            }
            // Each memo calls its own handler. For example, "type Canvas/Panel/Data2/Memo hello"
            // ends the edit and calls OnEndEditMemo2("hello"), once the Canvas group lets input
            // through.
            data[1].memo.onEndEdit.AddListener(text => main.OnEndEditMemo1(text));
            data[2].memo.onEndEdit.AddListener(text => main.OnEndEditMemo2(text));
            data[3].memo.onEndEdit.AddListener(text => main.OnEndEditMemo3(text));
            main.data1 = data[1]; main.data2 = data[2]; main.data3 = data[3];
            main.index1 = index[1]; main.index2 = index[2]; main.index3 = index[3];

            Make.Button("Return", panel, main.ToReturn);
        }

        static void Option() {
            MainCamera();
            var main = MainScript<Scene.Option.Main>();
            main.wipeInTime = kWipeTime;
            main.wipeOutTime = kWipeTime;
            main.background1 = Make.Blank("option1");
            main.background2 = Make.Blank("option2");
            main.canvasGroup = SceneCanvas();

            var panel = Make.Add<Image>("Panel", main.canvasGroup.transform).transform;
            // Start picks a choice by its child index, so the order follows the saved levels.
            Choices(panel, "TextSpeedNormal", "Slow", "Slower", "Normal", "Faster", "Fast");
            Choices(panel, "TextSpeedAlready", "Slow", "Slower", "Normal", "Faster", "Fast");
            Choices(panel, "TextSpeedAutoMode", "Slow", "Slower", "Normal", "Faster", "Fast");
            Choices(panel, "SkipSystem", "OnlyAlready", "ReadAndUnread");
            Choices(panel, "DisplaySize", "Window", "FullScreen");
            // Each volume row has Off at child index 0 (alpha 0.4), then volume1..volumeMax, all
            // at alpha 0, so level n sits at child index n.
            foreach(var name in new[] { "SoundBGM", "SoundSE", "SoundVoice", "SoundSystemSE" }) {
                var volume = Make.Go(name, panel).transform;
                Make.Add<SoundOffSwitch>("Off", volume, typeof(Image)).GetComponent<Image>().SetAlpha(0.4f);
                for(var level = 1; level <= Accessor.SystemData.kVolumeLevelMax; level++) {
                    Make.Add<SelectSoundBehaviour>("volume" + level, volume, typeof(Image)).GetComponent<Image>().SetAlpha(0f);
                }
            }

            // The four buttons share the panel with the choice rows and come after them in sibling
            // order.
            Make.Button("Previous", panel, main.ToPrevious);
            Make.Button("Title", panel, main.ToTitle);
            Make.Button("GameEnd", panel, main.GameEnd);
            Make.Button("HomePage", panel, main.ToHomePage);
        }

        // A row of choices [Image, SelectBehaviour], unlit until chosen.
        static void Choices(Transform panel, string name, params string[] choices) {
            // Choices keep their given order, so for example "Normal" in TextSpeedNormal is child
            // index 2 and "FullScreen" in DisplaySize is index 1.
            var row = Make.Go(name, panel).transform;
            foreach(var choice in choices) {
                Make.Add<SelectBehaviour>(choice, row, typeof(Image)).GetComponent<Image>().SetAlpha(0f);
            }
        }

        static void Extra() {
            MainCamera();
            var main = MainScript<Scene.Extra.Main>();
            var canvas = MainCanvas(main, out main.canvasGroup);

            // The layouts move themselves to sibling 2 (CG) and 4 (sound) when they come in, above
            // their pair.
            var top = Make.Add<Top>("Top", canvas, typeof(CanvasGroup));
            // Building in this order gives Top index 0, CGModeAI 1, CGModeKitou 2, SoundMode1 3,
            // SoundMode2 4, so each pair shares the slots it moves between.
            var ai = Make.Add<CGModeAI>("CGModeAI", canvas, typeof(CanvasGroup));
            var kitou = Make.Add<CGModeKitou>("CGModeKitou", canvas, typeof(CanvasGroup));
            var sound1 = Make.Add<SoundMode>("SoundMode1", canvas, typeof(CanvasGroup));
            var sound2 = Make.Add<SoundMode>("SoundMode2", canvas, typeof(CanvasGroup));
            // The announcement covers the canvas as an Image, and a pointer down anywhere on it
            // calls main.OnPointerDownDisplay.
            main.layoutAnnouncement = Make.Go("Announcement", canvas, typeof(Image), typeof(CanvasGroup));
            Make.Trigger(main.layoutAnnouncement, EventTriggerType.PointerDown, data => main.OnPointerDownDisplay());
            // The notification starts transparent and inactive. Its pointer-down trigger is added
            // further down, once the Privilege it calls exists.
            var notification = Make.Add<CanvasGroup>("Notification", canvas, typeof(Image));
            notification.alpha = 0f;
            notification.gameObject.SetActive(false);

            // Top opens only CGModeAI and SoundMode1; the other two are reached from within those
            // layouts.
            top.layoutCGMode = ai.gameObject;
            top.layoutSoundMode = sound1.gameObject;
            var t = top.transform;
            // Top.Awake opens them by the clear flags.
            foreach(var extra in new[] { Make.Button("Extra1", t, top.ToExtraScenario1), Make.Button("Extra2", t, top.ToExtraScenario2) }) {
                // Each extra button gets its own group with input off, while the Button itself
                // stays interactable.
                var group = extra.gameObject.AddComponent<CanvasGroup>();
                group.interactable = false;
                group.blocksRaycasts = false;
            }
            Make.Button("CGMode", t, top.ToCGMode);
            Make.Button("SoundMode", t, top.ToSoundMode);
            main.previousButton = Make.Button("Title", t, main.ToTitle);
            Make.Button("HomePage", t, main.ToHomePage);
            var privilege = Make.Add<Privilege>("Privilege", t, typeof(Image));
            privilege.layoutNotification = notification.gameObject;
            // The wallpaper is an 8×8 texture named "wallpaper", so it can be told apart by name.
            privilege.wallpaper = new Texture2D(8, 8);
            privilege.wallpaper.name = "wallpaper";
            Make.Trigger(notification.gameObject, EventTriggerType.PointerDown, data => privilege.OnPointerDownDisplay());

            // The AI layout: thumbnail CGnn views still list index n (Awake opens CG03 and CG06).
            ai.topScript = top;
            // Layout(kitou) both hides kitou and returns its animator, and kitou later gets AI's
            // the same way. Each layout's Layout call happens once, so each gets a single
            // Animator. Top never passes through Layout and stays active.
            ai.animatorCGModeKitou = Layout(kitou);
            ai.background = Make.Add<Image>("Background", ai.transform);
            ai.backgroundSprite1 = Make.Blank("cgmode1");
            ai.backgroundSprite2 = Make.Blank("cgmode2");
            ai.buttonCanvasGroup = Make.Add<CanvasGroup>("Thumbnails", ai.transform);
            var stills = new[] { "CG01", "CG02", "CG06", "CG03", "CG04", "CG05" };
            for(var n = 0; n < stills.Length; n++) {
                // The copy gives each lambda its own index; capturing n would make every thumbnail
                // pass 6, its value after the loop. For example, CG03 sits at index 3 and calls
                // OnPointerDownCGThumbnail(3).
                var no = n;
                Thumbnail(ai.buttonCanvasGroup.transform, stills[n], stills[n] == "CG03" || stills[n] == "CG06", () => ai.OnPointerDownCGThumbnail(no));
            }
            ai.kitoucgButton = Make.Button("Kitou", ai.transform, ai.ToCGModeKitou);
            Make.Button("Return", ai.transform, ai.ToPrevious);
            // Stills fills oldStill and newStill through out arguments and returns the blackout
            // that holds them.
            ai.blackout = Stills(ai.transform, out ai.oldStill, out ai.newStill);

            kitou.topScript = top;
            kitou.animatorCGModeAI = Layout(ai);
            kitou.buttonCanvasGroup = Make.Add<CanvasGroup>("Thumbnails", kitou.transform);
            // Both kitou thumbnails start locked, with CG08 passing index 0 and CG07 index 1.
            Thumbnail(kitou.buttonCanvasGroup.transform, "CG08", true, () => kitou.OnPointerDownCGThumbnail(0));
            Thumbnail(kitou.buttonCanvasGroup.transform, "CG07", true, () => kitou.OnPointerDownCGThumbnail(1));
            kitou.changeCGModeButton = Make.Button("AI", kitou.transform, kitou.ToCGModeAI);
            Make.Button("Return", kitou.transform, kitou.ToPrevious);
            kitou.blackout = Stills(kitou.transform, out kitou.oldStill, out kitou.newStill);

            // Each sound layout holds the other's animator, which also hides both layouts.
            sound1.animatorSoundMode = Layout(sound2);
            sound2.animatorSoundMode = Layout(sound1);
            SoundLayout(sound1, top);
            SoundLayout(sound2, top);
        }

        // A hidden layout [CanvasGroup, Animator]: "Enter" and "Leave" call its callbacks.
        static Animator Layout(Component layout) {
            // Input is switched off before the layout is deactivated. The Enter state fires its
            // start event at 0 and its end event at kStateLength (0.5 s), while Leave fires only
            // its end event at 0.5 s.
            var group = layout.GetComponent<CanvasGroup>();
            group.interactable = false;
            group.blocksRaycasts = false;
            var animator = layout.gameObject.AddComponent<Animator>();
            animator.AddState("Enter", Make.kStateLength,
                Make.Event(0f, "CallbackEnterAnimationStart"), Make.Event(Make.kStateLength, "CallbackEnterAnimationEnd"));
            animator.AddState("Leave", Make.kStateLength, Make.Event(Make.kStateLength, "CallbackLeaveAnimationEnd"));
            layout.gameObject.SetActive(false);
            return animator;
        }

        // A CG thumbnail; a locked one takes no input until its flag opens it.
        static void Thumbnail(Transform parent, string name, bool locked, Action press) {
            var group = Make.Add<CanvasGroup>(name, parent, typeof(Image));
            // A locked thumbnail still gets its PointerDown trigger; only its group keeps input
            // from reaching it.
            group.interactable = !locked;
            group.blocksRaycasts = !locked;
            Make.Trigger(group.gameObject, EventTriggerType.PointerDown, data => press());
        }

        // The hidden blackout and the two stills shown over it.
        static Image Stills(Transform layout, out Image oldStill, out Image newStill) {
            var blackout = Make.Add<Image>("Blackout", layout);
            // The blackout is black but fully transparent. The two stills are its children, so
            // hiding the blackout hides them too.
            blackout.color = new Color(0f, 0f, 0f, 0f);
            oldStill = Make.Add<Image>("OldStill", blackout.transform);
            oldStill.SetAlpha(0f);
            newStill = Make.Add<Image>("NewStill", blackout.transform);
            newStill.SetAlpha(0f);
            blackout.gameObject.SetActive(false);
            return blackout;
        }

        // A sound-mode layout: the spectrum bars, the track names BGM01..BGM09 (the opener opens
        // 07..09 by their flags) and its buttons.
        static void SoundLayout(SoundMode mode, Top top) {
            mode.topScript = top;
            var bars = Make.Go("AnalyseBar", mode.transform).transform;
            // Eight bars, Bar1..Bar8, are built under AnalyseBar.
            for(var n = 1; n <= 8; n++) {
                Make.Add<Image>("Bar" + n, bars);
            }
            var names = Make.Go("BGMName", mode.transform).transform;
            for(var n = 1; n <= 9; n++) {
                // ToString("00") pads the number, giving BGM01..BGM09.
                var name = "BGM" + n.ToString("00");
                var bgm = Make.Add<SoundModeBGMName>(name, names, typeof(Text), typeof(CanvasGroup), typeof(LineRenderer));
                bgm.lineRenderer = bgm.GetComponent<LineRenderer>();
                var text = bgm.GetComponent<Text>();
                text.text = name;
                // Tracks 1..6 are fully opaque and take input. Tracks 7, 8 and 9 are drawn at
                // alpha 0.3 with input off.
                text.color = new Color(0f, 0f, 0f, n < 7 ? 1f : 0.3f);
                bgm.GetComponent<CanvasGroup>().interactable = n < 7;
                bgm.GetComponent<CanvasGroup>().blocksRaycasts = n < 7;
            }
            // The Opener is added after the names, and Change and Return follow it in sibling
            // order.
            Make.Add<SoundModeOpener>("Opener", mode.transform);
            Make.Button("Change", mode.transform, mode.ChangeSoundMode);
            Make.Button("Return", mode.transform, mode.ToPrevious);
        }

        static void Staffroll() {
            MainCamera();
            var main = MainScript<Scene.Staffroll.Main>();
            var canvas = PlainCanvas();
            // Each roll's text is toggled through its parent object.
            main.tiaraStaffroll = Roll("StaffRoll1", canvas, out main.tiaraStaffrollImage);
            main.autobahnStaffroll = Roll("StaffRoll2", canvas, out main.autobahnStaffrollImage);
            // The special thanks label lives under its own SpecialThanks parent, like the rolls.
            main.specialthanksStaffroll = Make.Label("Text", Make.Go("SpecialThanks", canvas).transform, string.Empty);
            // Four blank sprites are named for each roll and variant, so `show` can tell which one
            // an image holds.
            main.sprite1_ai1 = Make.Blank("staffroll1_ai1");
            main.sprite2_ai1 = Make.Blank("staffroll2_ai1");
            main.sprite1_ai2 = Make.Blank("staffroll1_ai2");
            main.sprite2_ai2 = Make.Blank("staffroll2_ai2");
            main.copyright = Copyright(canvas);
            main.extraOpen = ExtraOpen(canvas, out main.extraOpenText);
        }

        static Text Roll(string name, Transform canvas, out Image image) {
            // The image comes before the text, so the text draws on top of it. The image starts
            // transparent.
            var roll = Make.Go(name, canvas).transform;
            image = Make.Add<Image>("Image", roll);
            image.SetAlpha(0f);
            return Make.Label("Text", roll, string.Empty);
        }

        static CanvasGroup Copyright(Transform canvas) {
            var copyright = Make.Add<CanvasGroup>("Copyright", canvas, typeof(Image));
            copyright.alpha = 0f;
            copyright.gameObject.SetActive(false);
            return copyright;
        }

        static CanvasGroup ExtraOpen(Transform canvas, out Text text) {
            // The text is a child of the group, so fading or hiding the group covers the text too.
            var extraOpen = Make.Add<CanvasGroup>("ExtraOpen", canvas, typeof(Image));
            extraOpen.alpha = 0f;
            text = Make.Label("Text", extraOpen.transform, string.Empty);
            extraOpen.gameObject.SetActive(false);
            return extraOpen;
        }

        static void Staffroll2() {
            MainCamera();
            var main = MainScript<Scene.Staffroll2.Main>();
            var canvas = PlainCanvas();
            main.image = Make.Add<Image>("Image", canvas);
            main.image.SetAlpha(0f);
            // The array keeps the sprites in order staffroll2_1..staffroll2_4.
            main.sprites = new[] { Make.Blank("staffroll2_1"), Make.Blank("staffroll2_2"), Make.Blank("staffroll2_3"), Make.Blank("staffroll2_4") };
            main.copyright = Copyright(canvas);
            main.extraOpen = ExtraOpen(canvas, out main.extraOpenText);
        }

        static void SoundTest() {
            MainCamera();
            var main = MainScript<Scene.SoundTest.Main>();
            var canvas = PlainCanvas();
            // Two empty labels are built, one for the SE name and one for the BGM name.
            main.seName = Make.Label("SEName", canvas, string.Empty);
            main.bgmName = Make.Label("BGMName", canvas, string.Empty);
        }

        static void CharacterScene() {
            MainCamera();
            // global:: is needed because this class has a method named CharacterScene, which would
            // otherwise shadow the namespace.
            var main = MainScript<global::CharacterScene.Main>();
            var canvas = PlainCanvas();
            main.mainCanvas = canvas;
            main.charatext = Make.Label("Chara", canvas, string.Empty);
            main.anim = Make.Label("Animation", canvas, string.Empty);
            main.facetext = Make.Label("Face", canvas, string.Empty);
            main.effect = Make.Label("Effect", canvas, string.Empty);
            main.displayEffectImage = Make.Add<Image>("DisplayEffect", canvas);
            // The effect image starts inactive, and the three buttons call main's Left, Right and
            // Decide on click.
            main.displayEffectImage.gameObject.SetActive(false);
            Make.Button("Left", canvas, main.Left);
            Make.Button("Right", canvas, main.Right);
            Make.Button("Decide", canvas, main.Decide);
        }

        static void ImageScene() {
            MainCamera();
            // global:: avoids the method of the same name in this class, as for CharacterScene.
            var main = MainScript<global::ImageScene.Main>();
            var canvas = PlainCanvas();
            main.mainCanvas = canvas;
            main.imagename = Make.Label("ImageName", canvas, string.Empty);
            main.aniamtionname = Make.Label("AnimationName", canvas, string.Empty);
        }
    }
}

// The host's part: builds MainMenu (build index 0) and GameScene (build index 1) in code, as the Unity scenes hold
// them (scene files are not written), and sets every [SerializeField] by reflection, as Unity's serializer does.
// Sprites and clips are blank placeholders named after what they show: the art is missing.
using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static ButtonSmasher;

public static class Scenes
{
    /// <summary>
    /// Registration order fixes the build indexes, so swapping these two calls changes which scene
    /// LoadScene(0) and LoadScene(1) reach.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("MainMenu", BuildMainMenu);
        Engine.AddScene("GameScene", BuildGameScene);
    }

    // Sets fields by name, private or public, as Unity's serializer does.
    public static T Set<T>(T target, params object[] namesAndValues)
    {
        // Entries are read in pairs: each even position names a field and the next one holds its
        // value.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            // A name that matches no field gives a null FieldInfo, so the SetValue below throws;
            // every name passed to Set must match the field's spelling exactly.
            FieldInfo field = target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object value = namesAndValues[i + 1];
            // An enum field can be given a plain number: Player passes playerSide as the int side
            // - 1, 0 for the girl and 1 for the boy. If that field is an enum, Enum.ToObject turns
            // the number into the member with that value, since SetValue would refuse a boxed int
            // there.
            field.SetValue(target, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : value);
        }
        return target;
    }

    /// <summary>
    /// Builds run inside Engine's scene load while loading is set, so no AddComponent here sends
    /// Awake or OnEnable. Every field set below is therefore in place before the Refresh after the
    /// build wakes the scripts, and Start follows in the next Step.
    /// </summary>
    static void BuildMainMenu()
    {
        GameObject manager = Make("MainMenuManager");
        MainMenuManager menu = manager.AddComponent<MainMenuManager>();

        Set(Ui("Background", "background").gameObject.AddComponent<BackgroundLoop>(), "moveSpeed", 1f, "valueReset_x", 10f, "valueStart_x", -10f);
        // The circle centre has no parent, because positions are not composed through parents and
        // this object's position is used as the centre itself.
        GameObject centre = Make("CircleCentre");
        centre.transform.position = new Vector3(0, 2, 0);
        MoveInCircle circling = Ui("CirclingBubble", "small-bubble").gameObject.AddComponent<MoveInCircle>();
        circling.center = centre.transform;
        circling.radius = 1;

        Button quit = FadedIn("QuitButton", "quit-button").gameObject.AddComponent<Button>();
        quit.onClick.AddListener(menu.Exit);
        // The skeleton knows a 1.5 s "start-transition" animation, but none is current until a
        // script calls SetAnimation, so Show lists nothing for it before then.
        SkeletonGraphic transition = Skeleton("SceneTransition", "start-transition", 1.5f);
        Image fade = Ui("FadePanel", "fade");
        // The fade panel starts fully opaque black, and its alpha is what Show prints for it.
        fade.color = new Color(0, 0, 0, 1);

        // Field names such as "smashScritps" must stay spelled as the script declares them,
        // because Set finds fields by name.
        Set(menu, "title", Ui("Title", "title").rectTransform, "howToPlay", FadedIn("HowToPlay", "how-to-play"), "quitButton", quit.transform,
            "start", FadedIn("Start", "start-text"), "sceneTransition", transition.gameObject, "target", 40f, "tweenDuration", 0.3f, "fadePanel", fade,
            "smashScritps", KeyButtons(),
            "arrow", FadedIn("Arrow", "arrow"), "blowHere", FadedIn("BlowHere", "blow-here"), "_audioSource", manager.AddComponent<AudioSource>(),
            "_gameStartSFX", Clip("game-start"), "_girlStartSFX", Clip("girl-start"), "_boyStartSFX", Clip("boy-start"));
        // Portrait builds field names from the number, so player 1 fills transformPlayer1,
        // imagePlayer1 and the other fields ending in 1.
        Portrait(menu, 1, "girl");
        Portrait(menu, 2, "boy");
    }

    static void BuildGameScene()
    {
        GameObject managers = Make("Managers");
        UIManager ui = managers.AddComponent<UIManager>();
        CountDownManager countDown = managers.AddComponent<CountDownManager>();
        TimerManager timer = managers.AddComponent<TimerManager>();
        // This one AudioSource is handed to UIManager and to CountDownManager below, so both play
        // their sounds through it.
        AudioSource sound = managers.AddComponent<AudioSource>();
        AudioSource music = Make("BGM").AddComponent<AudioSource>();
        music.clip = Clip("bgm");
        Set(music.gameObject.AddComponent<BGMManager>(), "_audioSource", music);
        Camera postCamera = Make("PostCamera").AddComponent<Camera>();
        // The post camera's Volume starts disabled.
        postCamera.gameObject.AddComponent<Volume>().enabled = false;

        GameObject timerObj = Make("Timer");
        GameObject buttons = Make("Buttons");
        // The array this returns is not kept here. Parenting the four key buttons under Buttons
        // means that deactivating buttonsObj hides all of them at once.
        KeyButtons(buttons);
        GameObject[] gauges = { Make("Gauge1"), Make("Gauge2") };
        PlayerController_New girl = Player(1, "girl", KeyCode.A, KeyCode.D, gauges[0]);
        PlayerController_New boy = Player(2, "boy", KeyCode.LeftArrow, KeyCode.RightArrow, gauges[1]);
        // The opponents are linked only after both players exist, because neither can be passed
        // into Player while the other is still unbuilt.
        Set(girl, "opponent", boy);
        Set(boy, "opponent", girl);

        GameObject pauseButton = Ui("PauseButton", "pause-button").gameObject;
        pauseButton.AddComponent<Button>();
        // Children of an inactive panel are not active in the hierarchy, so GameObject.Find, and
        // with it the host's click command, cannot reach ResumeButton or the home buttons until
        // their panel is shown.
        GameObject countDownPanel = Ui("CountDownPanel", "count-down-panel", null, false).gameObject;
        GameObject howToPlayPanel = Ui("HowToPlayPanel", "how-to-play").gameObject;
        GameObject pausePanel = Make("PausePanel", null, false);
        GameObject resultPanel = Make("ResultPanel", null, false);
        ClickableUi("ResumeButton", "resume-button", pausePanel, ui.Pause);
        ClickableUi("PauseHomeButton", "home-button", pausePanel, ui.GoMainMenu);
        ClickableUi("ResultHomeButton", "home-button", resultPanel, ui.GoMainMenu);
        Image fade = Ui("FadePanel", "fade");
        fade.color = new Color(0, 0, 0, 1);

        // "guageObj" receives the two gauge objects in player order, girl first.
        Set(ui, "pauseButton", pauseButton, "howToPlayPanel", howToPlayPanel, "pausePanel", pausePanel, "resultPanel", resultPanel,
            "resultImage", Ui("ResultImage", null, resultPanel), "postCamera", postCamera, "pausePanelTween", Ui("PauseWindow", "pause-window", pausePanel).rectTransform,
            "resultPanelTween", Ui("ResultWindow", "result-window", resultPanel).rectTransform, "fadePanel", fade,
            "player1WinSprite", Art("girl-wins"), "player2WinSprite", Art("boy-wins"), "timerObj", timerObj, "buttonsObj", buttons, "guageObj", gauges,
            "transition", Skeleton("Transition", "End-transition", 1f).gameObject, "_audioSource", sound,
            "_girlStartSFX", Clip("girl-start"), "_boyStartSFX", Clip("boy-start"), "resultSFX", Clip("result"));
        // The controller array lists the girl first, then the boy, the same order as the player
        // sides.
        Set(countDown, "tweenDuration", 0.25f, "countDownPanel", countDownPanel, "countDownText", Make("CountDownText", countDownPanel).AddComponent<TextMeshProUGUI>(),
            "controller", new[] { girl, boy }, "_audioSource", sound, "_countSFX", Clip("count"), "_lastCountSFX", Clip("count-go"));
        // Each sprite's index equals its digit: numberSprites[7] is "digit-7".
        Set(timer, "tensPlaceImage", Ui("TimerTens", null, timerObj), "onesPlaceImage", Ui("TimerOnes", null, timerObj),
            "numberSprites", Enumerable.Range(0, 10).Select(digit => Art("digit-" + digit)).ToArray(), "player1", girl, "player2", boy);
        // Play only reports, so "play bgm" is printed during the build, before any script of the
        // scene has woken.
        music.Play();
    }

    static PlayerController_New Player(int side, string who, KeyCode key1, KeyCode key2, GameObject gauge)
    {
        // Side 1 stands on the left at x = -4 and side 2 on the right at x = 4. For side 1 the
        // positions below work out as normal (-4, 1), winning (-3.2, 1.5), losing (-4.8, 0.5) and
        // pop (-4, 2).
        float x = side == 1 ? -4 : 4;
        string name = "Player" + side;
        GameObject body = Make(name);
        Sprite normal = Art(who + "-normal");
        SpriteRenderer character = body.AddComponent<SpriteRenderer>();
        character.sprite = normal;
        // The gauge object comes from the caller, and its SpriteRenderer is added here so that it
        // can also be passed as playerGauge_SprRndr.
        SpriteRenderer gaugeRenderer = gauge.AddComponent<SpriteRenderer>();
        gaugeRenderer.sprite = Art("gauge");
        GameObject popPosition = Make(name + "PopPosition");
        popPosition.transform.position = new Vector3(x, 2, 0);

        return Set(body.AddComponent<PlayerController_New>(), "playerSide", side - 1, "player_KeyCode_1", key1, "player_KeyCode_2", key2,
            "playerGauge_PlusValue", 1.5f, "playerGaugeDecayModifier", 1f, "playerGauge_GameObject", gauge,
            "playerGaugeHandBar_GameObject", World(name + "GaugeHand", "gauge-hand", gauge), "playerBubble_GameObject", World(name + "Bubble", "gum-bubble"),
            "playerGauge_SprRndr", gaugeRenderer, "exhaustedBubble", World(name + "ExhaustedSpeech", "speech-exhausted", null, false),
            "winBubble", World(name + "WinSpeech", "speech-win", null, false), "loseBubble", World(name + "LoseSpeech", "speech-lose", null, false),
            "flexBubble", World(name + "FlexSpeech", "speech-flex", null, false), "popSprite", Arts("pop-1", "pop-2", "pop-3"), "popPos", popPosition.transform,
            "popObj", World(name + "Pop", null, null, false), "_characterRenderer", character,
            "_normal", normal, "_normalExhausted", Art(who + "-normal-exhausted"), "_winning", Art(who + "-winning"),
            "_winningExhausted", Art(who + "-winning-exhausted"), "_losing", Art(who + "-losing"), "_losingExhausted", Art(who + "-losing-exhausted"),
            "_popSpriteList", Arts(who + "-popped-1", who + "-popped-2", who + "-popped-3").ToList(), "_normalPosition", new Vector3(x, 1, 0),
            "_winningPosition", new Vector3(x * 0.8f, 1.5f, 0), "_losingPosition", new Vector3(x * 1.2f, 0.5f, 0), "_audioSource", body.AddComponent<AudioSource>(),
            "_bubblePopSFX", Clip("bubble-pop"), "_gaugeDrainSFX", Clip("gauge-drain"), "_characterGiggleSFX", Clip(who + "-giggle"), "_characterSighSFX", Clip(who + "-sigh"));
    }

    static void Portrait(MainMenuManager menu, int player, string who)
    {
        // idle[0] is the opening frame and is shown before any script changes the sprite.
        Sprite[] idle = Arts(who + "-idle", who + "-blink-1", who + "-blink-2");
        Image image = Ui("Player" + player, null);
        image.sprite = idle[0];
        Set(menu, $"transformPlayer{player}", image.rectTransform, $"imagePlayer{player}", image,
            $"imagePlayer{player}Ready", Art(who + "-ready"), $"animationPlayer{player}", idle);
    }

    // The four key buttons, for A, D, Left and Right.
    static ButtonSmasher[] KeyButtons(GameObject parent = null) => new[] { KeyButton("ButtonA", BindButton.A, parent),
        KeyButton("ButtonD", BindButton.D, parent), KeyButton("ButtonLeft", BindButton.Left, parent), KeyButton("ButtonRight", BindButton.Right, parent) };

    static ButtonSmasher KeyButton(string name, BindButton key, GameObject parent)
    {
        // Sprite names follow the key's name, so BindButton.Left gives "key-Left-up", and
        // "key-Left-down" for the pressed sprite below.
        Image image = Ui(name, $"key-{key}-up", parent);
        TextMeshProUGUI label = Make(name + "Label", image.gameObject).AddComponent<TextMeshProUGUI>();
        label.text = key.ToString();
        image.gameObject.AddComponent<AudioSource>();
        // _unpressedSprite is the very sprite object Ui just put on the image, not a new one with
        // the same name.
        return Set(image.gameObject.AddComponent<ButtonSmasher>(), "_buttonImage", image, "_bindedButton", key, "_smashSFX", Clip("smash"),
            "_unpressedSprite", image.sprite, "_pressedSprite", Art($"key-{key}-down"), "_smashPower", 0.1f, "textTMP", label);
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject o = new GameObject(name);
        // With no parent the object sits at the top of the hierarchy, where its own activeSelf
        // alone decides whether it is shown.
        o.transform.parent = parent?.transform;
        o.SetActive(active);
        return o;
    }

    static Image Ui(string name, string sprite, GameObject parent = null, bool active = true)
    {
        Image image = Make(name, parent, active).AddComponent<Image>();
        // A null sprite leaves the image blank, and Show then skips the object unless another
        // component gives it text or an animation.
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    static RectTransform FadedIn(string name, string sprite)
    {
        Image image = Ui(name, sprite);
        // The CanvasGroup starts at alpha 1. Show multiplies it with the image's alpha, and DOFade
        // on the group changes what Show prints.
        image.gameObject.AddComponent<CanvasGroup>();
        return image.rectTransform;
    }

    static void ClickableUi(string name, string sprite, GameObject parent, UnityAction onClick) =>
        Ui(name, sprite, parent).gameObject.AddComponent<Button>().onClick.AddListener(onClick);

    static GameObject World(string name, string sprite, GameObject parent = null, bool active = true)
    {
        GameObject o = Make(name, parent, active);
        o.AddComponent<SpriteRenderer>().sprite = sprite == null ? null : Art(sprite);
        return o;
    }

    static SkeletonGraphic Skeleton(string name, string animation, float duration)
    {
        SkeletonGraphic graphic = Make(name).AddComponent<SkeletonGraphic>();
        // The animation is only registered with the skeleton's data, where SetAnimation can find
        // it by name; it does not make it current.
        graphic.Skeleton.Data.Animations.Add(new Spine.Animation(animation, duration));
        return graphic;
    }

    /// <summary>
    /// Each call makes a new Sprite, so two Art calls with the same name give distinct objects that
    /// compare unequal by reference.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
    static Sprite[] Arts(params string[] names) => names.Select(Art).ToArray();
    static AudioClip Clip(string name) => new AudioClip { name = name };
}

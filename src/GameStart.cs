/*
 * The start: builds the game's two scenes in code, as Unity's scene files would (creates the objects,
 * adds the game's components, sets their fields and wires the UI to the game's public handlers the way
 * a scene's persistent listeners do), and registers them: "entry" (build index 0) and "main" (1).
 * Art is blank placeholder sprites with names. This file holds Register, ServerUrl and the small
 * builders both scenes use; GameStart.Entry.cs and GameStart.Main.cs build the scenes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EnumCollection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart
{
    /// <summary>The server stand-in's address, given to GameInit.urlBody.</summary>
    public static string ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5080/api";

    static bool registered;

    public static void Register()
    {
        if (registered) return;
        registered = true;
        SceneManager.AddScene("entry", BuildEntry);
        SceneManager.AddScene("main", BuildMain);
    }

    static string Data(string file) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file));

    // Sets a field by name, private [SerializeField] ones included.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    static Sprite Spr(string name)
    {
        var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }

    static Sprite[] Sprs(string prefix, int count)
    {
        var r = new Sprite[count];
        for (int i = 0; i < count; i++) r[i] = Spr(prefix + i);
        return r;
    }

    // A UI text with its LocalText: a GameText key localizes it; None leaves it to the code (SetDirectText).
    static Text Txt(Transform parent, string name, string text = "", GameText key = GameText.None)
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        t.gameObject.AddComponent<LocalText>().enumType = key;
        return t;
    }

    static LocalText LTxt(Transform parent, string name) => Txt(parent, name).GetComponent<LocalText>();

    static Image Img(Transform parent, string name, string sprite = null, bool active = true)
    {
        var i = Add<Image>(name, parent, active);
        if (sprite != null) i.sprite = Spr(sprite);
        return i;
    }

    static Button Btn(Transform parent, string name, UnityAction click, bool active = true)
    {
        var b = Img(parent, name, "button", active).gameObject.AddComponent<Button>();
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    static Toggle Tgl(Transform parent, string name, ToggleGroup group = null, UnityAction<bool> change = null)
    {
        var t = Add<Toggle>(name, parent);
        t.group = group;
        if (change != null) t.onValueChanged.AddListener(change);
        return t;
    }

    static InputField Field(Transform parent, string name, UnityAction<InputField> endEdit = null)
    {
        var f = Add<InputField>(name, parent);
        f.textComponent = Add<Text>("text", f.transform);
        if (endEdit != null) f.onEndEdit.AddListener(_ => endEdit(f));
        return f;
    }

    static Toggle[] AvatarToggles(Transform parent, ToggleGroup group)
    {
        var r = new Toggle[content.avatars.Length];
        for (int i = 0; i < r.Length; i++)
        {
            r[i] = Tgl(parent, "avatar" + i, group);
            Add<Image>("image", r[i].transform).sprite = content.avatars[i];
        }
        return r;
    }

    static Dropdown LanguageDropdown(Transform parent, GameSettings settings)
    {
        var d = Add<Dropdown>("languageDropdown", parent);
        foreach (var lang in new[] { "english", "chinese", "french", "spanish", "persian" }) d.options.Add(new Dropdown.OptionData(lang));
        d.onValueChanged.AddListener(settings.SetLanguage);
        settings.dropDown = d;
        settings.languageToggles = new Toggle[0];
        return d;
    }

    // The parts both scenes hold, in the order their Awake calls need them (Localization before
    // GameInit, LocalNotification before ApplicationMethods, GameContent before any LocalText). Row
    // templates are kept active under the inactive "Prefabs" root, so a clone is live once a list parents it.
    static Transform canvas, prefabs;
    static GameContent content;
    static ApplicationMethods app;

    static void Common()
    {
        var loc = Add<Localization>("Localization");
        var dbs = new List<LanguageDB>();
        foreach (Languages lang in Enum.GetValues(typeof(Languages)))
        {
            var db = Add<LanguageDB>(lang.ToString(), loc.transform);
            // chinese, french and spanish have no texts of their own yet: they show the English ones
            JsonUtility.FromJsonOverwrite(Data((lang == Languages.persian ? lang : Languages.english) + ".json"), db);
            db.language = lang;
            dbs.Add(db);
        }
        loc.languageDB = dbs.ToArray();

        content = Add<GameContent>("GameContent");
        content.carSprites = Sprs("car_", 38);
        content.avatars = Sprs("avatar_", 6);
        content.groupIcons = Sprs("group_", 6);
        content.inAppIcons = Array.ConvertAll((inAppType[])Enum.GetValues(typeof(inAppType)), t => Spr("inapp_" + t));
        content.persianFont = new Font("persian_font");
        content.OtherLanguageFont = new Font("default_font");

        Add<Shair>("Shair");
        Add<LocalNotification>("LocalNotification");
        app = Add<ApplicationMethods>("ApplicationMethods");
        prefabs = Go("Prefabs", null, false).transform;
        canvas = Go("Canvas").transform;
    }

    // After the scene's own objects: loading, messages, audio and the ads with their web view footer.
    static void CommonLate()
    {
        var loading = Add<MainLoading>("MainLoading", canvas);
        loading.LoadingParent = Go("loading", loading.transform, false);

        var mp = Add<MassagePanel>("MassagePanel", canvas);
        mp.panel = Go("massagePanel", mp.transform, false);
        mp.parent = Go("massageList", mp.panel.transform).transform;
        Btn(mp.panel.transform, "massageCloseButton", () => mp.panel.SetActive(false));
        mp.instantiateObject = Txt(prefabs, "massage").gameObject;

        var audio = Add<AudioPlayer>("AudioPlayer");
        audio.fxAudioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.musicAudioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.allSoundsFx = Clips("fx_", 12);
        audio.allMusics = Clips("music_", 2);

        var ads = Add<Advertisments>("Advertisments");
        var web = ads.webViewController = ads.gameObject.AddComponent<WebViewController>();
        var footer = Go("adFooter", canvas).transform;
        web.webviewBG = Img(footer, "adBackground", "ad_background", false).gameObject;
        web.sliderParent = Go("adSlider", footer, false);
        web.adSlider = Img(web.sliderParent.transform, "adProgress", "ad_progress");
        web.counterText = Txt(web.sliderParent.transform, "adCounter");
        Btn(web.sliderParent.transform, "adCancelButton", web.CloseVideo);
        web.completeParent = Go("adComplete", footer, false);
        Btn(web.completeParent.transform, "adCompleteButton", web.AddSeenComplete);
        web.closeParent = Go("adClose", footer, false);
        Btn(web.closeParent.transform, "adCloseButton", web.AddSeenComplete);
        web.ensurCancelParent = Go("adEnsureCancel", footer, false);
        Btn(web.ensurCancelParent.transform, "adCancelYesButton", web.AdsCanceledByUser);
        Btn(web.ensurCancelParent.transform, "adCancelNoButton", web.CloseVideo);
    }

    static AudioClip[] Clips(string prefix, int count)
    {
        var r = new AudioClip[count];
        for (int i = 0; i < count; i++) r[i] = new AudioClip { name = prefix + i };
        return r;
    }
}

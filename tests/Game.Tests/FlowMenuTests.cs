using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class FlowMenuTests : GameTest
{
    static T Add<T>(string name) where T : Component, new()
    {
        return Scenes.Thing(name, Vector3.zero).AddComponent<T>();
    }

    static GameObject[] Many<T>(int n) where T : Component, new()
    {
        return Enumerable.Range(0, n).Select(i => Add<T>(typeof(T).Name).gameObject).ToArray();
    }

    static string Bits(GameObject[] g, System.Func<Animator, bool> on)
    {
        // One character per object in array order, for example "0100" when only the second object
        // passes.
        return string.Concat(g.Select(o => on(o.GetComponent<Animator>()) ? 1 : 0));
    }

    // player, main camera, a disabled side camera, the controller over both
    static Camera[] Rig()
    {
        Scenes.Ground();
        PlayerController player = Scenes.Player(Vector3.zero);
        player.enabled = false;
        Camera main = Scenes.MainCamera(player.gameObject), side = Add<Camera>("Side");
        // Both cameras carry the MainCamera tag, so which one Camera.main returns follows which of
        // them the controller leaves enabled.
        side.tag = "MainCamera";
        Scenes.Controller("Next", main, side);
        return new[] { main, side };
    }

    [Fact]
    public void LevelIntroAndEnding()
    {
        Scenes.Level001();
        PlayerController player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        GameObject cam = Camera.main.gameObject;
        Image fader = cam.GetComponent<LevelCinematics>().fader;
        // One second in, the intro runs at half speed with the player asleep and the fader partly
        // faded, its alpha between 0.5 and 0.9.
        Host.Run(1f);
        Animation model = player.gameObject.GetComponentsInChildren<Animation>(true)[0];
        Assert.Equal((0.5f, true), (Time.timeScale, model.IsPlaying("sleep")));
        Assert.InRange(fader.color.a, 0.5f, 0.9f);
        cam.SendMessage("PlayerWakeup");
        // standup is a one-shot chained into idle; the current animation stays
        Assert.Equal((true, "sleep"), (model.IsPlaying("idle"), player.GetComponent<PlayerAnimation>().GetCurrentAnimation()));
        // Seven more seconds end the intro: the fader is off and DeadRestart is set, which lets a
        // reload skip the intro.
        Host.Run(7f);
        Assert.Equal((false, true), (fader.enabled, LevelCinematics.DeadRestart));
        cam.SendMessage("ActivateMovement");
        Assert.Equal((1f, true, true, true, false), (Time.timeScale, player.enabled, cam.GetComponent<CameraMovement>().enabled,
            GameController.LevelStarted, cam.GetComponent<Animator>().enabled));
    }

    [Fact]
    public void EndOfLevel()
    {
        // With DeadRestart set the intro is skipped; the camera key is pressed toward the added
        // side camera so the end trigger can be seen to keep the main one.
        LevelCinematics.DeadRestart = true;
        Scenes.Level001();
        GameObject player = GameObject.FindWithTag("Player"), cam = Camera.main.gameObject;
        Image fader = cam.GetComponent<LevelCinematics>().fader;
        Host.Run(1f);
        GameController gc = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        gc.cameras = new[] { gc.cameras[0], Add<Camera>("Side") };
        Press(GameInputManager.CAMERA);
        Host.Trigger(player, Scenes.LevelEnd);
        Assert.False(player.GetComponent<PlayerController>().enabled || cam.GetComponent<CameraMovement>().enabled);
        Assert.Equal(cam, Camera.main.gameObject);
        // At 5.8 s the screen is black and the camera height lies between 0.6 and 2, but no level
        // is loaded yet; by 6.1 s Level002 is loaded and DeadRestart is cleared.
        Host.Run(5.8f);
        Assert.InRange(cam.transform.position.y, 0.6f, 2f);
        Assert.Equal((Color.black, ""), (fader.color, Application.loadedLevelName));
        Host.Run(0.3f);
        Assert.Equal(("Level002", false), (Application.loadedLevelName, LevelCinematics.DeadRestart));

        // A bare player with only a CharacterController meets the credits trigger, which disables
        // that body and loads Credits within 6.1 s.
        CharacterController body = Scenes.Thing("Player", Vector3.zero, "Player").AddComponent<CharacterController>();
        Scenes.Controller("Credits");
        Host.Trigger(body.gameObject, Scenes.Trigger<EndLevelCredits>("End", Vector3.zero));
        Assert.False(body.enabled);
        Host.Run(6.1f);
        Assert.Equal("Credits", Application.loadedLevelName);
    }

    [Fact]
    public void CameraFollowAndSwitching()
    {
        Camera[] c = Rig();
        Transform player = GameObject.FindWithTag("Player").transform;
        Host.Step();
        c[0].gameObject.SendMessage("ActivateMovement");
        // Turned 90 degrees about y the player faces +x, so after 2 s the camera settles 4 units
        // behind and 3.5 up, at (-4, 3.5, 0), looking at the look target.
        player.rotation = Quaternion.Euler(0f, 90f, 0f);
        Host.Run(2f);
        Vector3 at = c[0].transform.position, look = player.GetComponent<PlayerController>().lookTarget.position;
        Assert.True((at - new Vector3(-4f, 3.5f, 0f)).magnitude < 0.01f);
        Assert.True((c[0].transform.forward - (look - at).normalized).magnitude < 0.001f);
        Press(GameInputManager.CAMERA);
        Assert.Equal((c[1], false), (Camera.main, c[0].enabled));
        GameObject.FindWithTag("GameController").GetComponent<GameController>().ForceMainCamera();
        Assert.Equal((c[0], false), (Camera.main, c[1].enabled));
    }

    [Fact]
    public void CameraKeyWaitsForLevelStartUnlessDeadRestart()
    {
        Host.Level("L", () => Rig());
        // On a first load the intro runs at half speed and the camera key does nothing, since the
        // level has not started.
        Application.LoadLevel("L");
        Host.Step();
        Press(GameInputManager.CAMERA);
        Assert.Equal(("Main Camera", 0.5f), (Camera.main.name, Time.timeScale));

        LevelCinematics.DeadRestart = true;
        Application.LoadLevel("L");
        Host.Step();
        Image fader = Camera.main.GetComponent<LevelCinematics>().fader;
        Assert.Equal((1f, false, Color.clear, true), (Time.timeScale, fader.enabled, fader.color,
            GameObject.FindWithTag("Player").GetComponent<PlayerController>().enabled));
        // After a dead restart the level is live at once, so the same key now switches to the side
        // camera.
        Press(GameInputManager.CAMERA);
        Assert.Equal("Side", Camera.main.name);
    }

    [Fact]
    public void DialogSubtitles()
    {
        Dialog d = Add<Dialog>("Dialog");
        d.gameObject.AddComponent<AudioSource>();
        GameObject[] t = Many<Text>(3);
        d.textsObjects = t;
        d.delays = new[] { 1f, 0.5f, 2f };
        d.clean = new[] { 0f, 1f, 0.5f };
        // The null clip at index 1 shows its text silently, so only two sounds are recorded.
        d.audio = new[] { Scenes.Clip("hello"), null, Scenes.Clip("bye") };
        string On(float time)
        {
            Host.Run(time);
            return string.Concat(t.Select(o => o.activeSelf ? 1 : 0));
        }
        // Samples at 0.02, 1.12, 1.62, 2.62, 3.62 and 4.12 s of total time show the first two
        // texts appearing in turn, both gone, then the third alone, then none.
        Assert.Equal(new[] { "000", "100", "110", "000", "001", "000" }, new[] { On(0.02f), On(1.1f), On(0.5f), On(1f), On(1f), On(0.5f) });
        Assert.Equal(new[] { "hello", "bye" }, Host.Sounds);
    }

    [Fact]
    public void TutorialCaptions()
    {
        TutorialTexts first = Add<TutorialTexts>("Tutorial1"), second = Add<TutorialTexts>("Tutorial2");
        GameObject[] t = Many<Text>(6);
        // The first tutorial fills its four captions, and the second, with firstTutorial off,
        // fills dodge and throw.
        second.firstTutorial = false;
        (first.flareTutorial, first.jumpTutorial, first.cameraTutorial, first.runTutorial, second.dodgeTutorial, second.throwTutorial) = (t[0], t[1], t[2], t[3], t[4], t[5]);
        Host.Step();
        Assert.Equal(new[] { "Turn on Flare with F", "Press Space to Jump", "Press C to change between cameras", "Hold LeftShift to run",
            "Press LeftControl to dodge", "Press F to throw" }, t.Select(o => o.GetComponent<Text>().text));
    }

    [Fact]
    public void IntroLoader()
    {
        Host.Level("Menu", () => Add<IntroLoader>("Intro"));
        Host.Level("Level001", Scenes.Level001);
        Add<IntroLoader>("Disclaimer").isDisclaimer = true;
        string At(float time)
        {
            Host.Run(time);
            return Application.loadedLevelName;
        }
        // Total times 2.9, 3.1, 16.9 and 17.2 s: the disclaimer loads Menu after about three
        // seconds, and the IntroLoader built by Menu loads Level001 about fourteen seconds later.
        Assert.Equal(new[] { "", "Menu", "Menu", "Level001" }, new[] { At(2.9f), At(0.2f), At(13.8f), At(0.3f) });
    }

    [Fact]
    public void MainMenu()
    {
        Add<EventSystem>("EventSystem");
        MenuScript m = Add<MenuScript>("Menu");
        GameObject[] bg = Many<Animator>(4), p = Many<Animator>(5), b = Many<Button>(5);
        Button[] nav = b.Select(o => o.GetComponent<Button>()).ToArray();
        // Only buttons 1 to 4 are linked, top to bottom; the button at index 0 stays outside the
        // chain.
        for (int i = 1; i < 4; i++)
        {
            nav[i].navigation.selectOnDown = nav[i + 1];
            nav[i + 1].navigation.selectOnUp = nav[i];
        }
        (m.image0, m.image1, m.image2, m.image3) = (bg[0], bg[1], bg[2], bg[3]);
        (m.btnContinueObj, m.btnNewGameObj, m.btnLoadObj, m.btnOptionsObj, m.btnQuitObj) = (b[0], b[1], b[2], b[3], b[4]);
        (m.panelMainMenu, m.panelLevels, m.panelOptions, m.panelControls, m.panelGraphics) = (p[0], p[1], p[2], p[3], p[4]);
        Text sub = Add<Text>("Subtitle");
        m.subtitleObject = sub.gameObject;
        m.textCheat = Add<Text>("Cheat");
        Host.Step();
        // Two Down presses reaching b[3] show that selection starts on b[1], which ShowMainMenu
        // selects again below.
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Assert.Same(b[3], EventSystem.current.currentSelectedGameObject);
        Press(KeyCode.UpArrow);
        Assert.Same(b[2], EventSystem.current.currentSelectedGameObject);
        // The background animators take turns: after 4 s only the first is on, after 17 s only the
        // second.
        Host.Run(4f);
        Assert.Equal("1000", Bits(bg, a => a.enabled));
        Host.Run(13f);
        Assert.Equal("0100", Bits(bg, a => a.enabled));

        m.ShowControls();
        Assert.Equal("Controls", sub.text);
        Assert.Equal("00010", Bits(p, a => a.GetBool("Slide")));
        m.ShowMainMenu();
        Assert.False(sub.gameObject.activeSelf);
        Assert.Same(b[1], EventSystem.current.currentSelectedGameObject);
        m.ShowLevels();
        Assert.Equal("11000", Bits(p, a => a.GetBool("Slide")));
        m.textCheat.text = "Level003";
        // OverwriteLevel stores the cheat text under the key Level and saves at once, so the prefs
        // file already holds key, type s and value separated by tabs.
        m.OverwriteLevel();
        Assert.Contains("Level\ts\tLevel003", File.ReadAllText(Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.txt")));
        LevelCinematics.DeadRestart = true;
        m.LoadLevel("Tutorial");
        Assert.Equal(("Loading...", false, "Tutorial"), (sub.text, LevelCinematics.DeadRestart, Application.loadedLevelName));
        m.Quit();
        Assert.True(Host.QuitRequested);
    }

    /// <summary>
    /// Builds a graphics menu over a resolution slider and a quality slider, each with a
    /// GraphicsSlider writing to its own label, and steps once before the test reads them.
    /// </summary>
    static (Slider res, Slider q, Text resText, Text qText, GraphicsMenu menu) Graphics()
    {
        GraphicsMenu menu = Add<GraphicsMenu>("Graphics");
        var s = new Slider[2];
        var t = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            t[i] = Add<Text>("Label");
            s[i] = Add<Slider>("Slider");
            GraphicsSlider g = s[i].gameObject.AddComponent<GraphicsSlider>();
            g.sliderObjText = t[i].gameObject;
            g.isResolution = i == 0;
        }
        (menu.sliderObj, menu.sliderQObj, menu.sliderTextObj, menu.sliderQTextObj) = (s[0].gameObject, s[1].gameObject, t[0].gameObject, t[1].gameObject);
        Host.Step();
        return (s[0], s[1], t[0], t[1], menu);
    }

    [Fact]
    public void GraphicsSettings()
    {
        var g = Graphics();
        // With no saved prefs, the stub screen's 1920 x 1080 is index 4 of its five modes, and
        // quality starts at level 3, Good.
        Assert.Equal((4f, "1920 x 1080", 3f, "Good"), (g.res.value, g.resText.text, g.q.value, g.qText.text));
        g.res.value = 1f;
        g.q.value = 5f;
        Assert.Equal(("800 x 600", "Fantastic"), (g.resText.text, g.qText.text));
        // ApplySettings passes both slider choices to Screen and QualitySettings and stores both
        // indices as prefs.
        g.menu.ApplySettings();
        Assert.Equal((800, 600, 5), (Screen.currentResolution.width, Screen.currentResolution.height, QualitySettings.GetQualityLevel()));
        Assert.Equal((1, 5), (PlayerPrefs.GetInt("Resolution"), PlayerPrefs.GetInt("Quality")));
    }

    [Fact]
    public void GraphicsMenuStartsFromSavedPrefsElseCurrentMode()
    {
        Screen.SetResolution(1000, 500, true);
        QualitySettings.SetQualityLevel(1, false);
        var g = Graphics();
        // 1000 x 500 is not among the five modes and the slider ends at 0; Slider raises
        // onValueChanged only when its clamped value changes, so staying at 0 raises nothing,
        // matching the empty label.
        Assert.Equal((0f, "", 1f, "Fast"), (g.res.value, g.resText.text, g.q.value, g.qText.text));
        PlayerPrefs.SetInt("Resolution", 2);
        PlayerPrefs.SetInt("Quality", 4);
        g = Graphics();
        Assert.Equal((2f, "1024 x 768", 4f, "Beautiful"), (g.res.value, g.resText.text, g.q.value, g.qText.text));
        Screen.SetResolution(800, 600, true);
        // A saved index of 9 lies past the five modes, so the slider falls back to the current 800
        // x 600 at index 1 rather than clamping to 4.
        PlayerPrefs.SetInt("Resolution", 9);
        g = Graphics();
        Assert.Equal((1f, "800 x 600"), (g.res.value, g.resText.text));
    }
}

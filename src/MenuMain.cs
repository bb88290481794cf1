/*
 * Draws the title screen with Unity's immediate-mode GUI in a fixed 1920 by 1080 reference space
 * that a GUI matrix stretches to the real screen. Start picks a settings path, fetches the Game
 * singleton and gives it the levelOverview resource. OnGUI then renders whichever page
 * mainMenuName names and switches that string when buttons are clicked. Choosing Normal Mode
 * initializes the game with the settings path, and picking a level on Select Level loads it into
 * the game before switching to scene index 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;

public class MenuMain : MonoBehaviour
{
    public Texture bgTexture;
    public Texture logoTexture;
    public Texture creditTexture;

    public GUIStyle style;
    public GUIStyle style2;

    public AudioClip buttonSound;

    /// <summary>
    /// Static, so the selected page persists beyond this component; choosing a level resets it to
    /// Main before the scene switch.
    /// </summary>
    private static string mainMenuName = "Main";

    private string Array;
    private static string creditText =
        "Game Design: \n " +
        "Alex Berg, Sam Ruiz, \n Jo Novak \n \n" +
        "Programming: \n" +
        "Alex Berg \n \n" +
        "Game Art: \n" +
        "Sam Ruiz, Jo Novak\n \n" +
        "Projektleitung: \n " +
        "Sam Ruiz \n \n" +
        "Sound: \n " +
        "Jo Novak";

    private string settingsPath;
    /// <summary>
    /// Shown in the Normal Mode and Dark Mode labels and incremented on each click of either
    /// button.
    /// </summary>
    private int count = 0;

    // scaling
    private float sWidth = 1920f;
    /// <summary>
    /// Reference resolution for all layout; every rect below uses these coordinates and OnGUI
    /// scales them to the actual screen.
    /// </summary>
    private float sHeight = 1080f;
    private Vector3 scale;
    private Matrix4x4 svMat;

    private Game game;

    private void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            // Desktop builds use a relative path, other devices a path under persistentDataPath;
            // the path is only passed on when Normal Mode is chosen.
            settingsPath = "settings.bin";
        }
        else
            settingsPath = Application.persistentDataPath + "/files/settings.bin";

        Debug.Log(settingsPath);

        // Debug.Log is handed to the game as its logger.
        game = Game.GetInstance();
        game.RegisterLogger(Debug.Log);

        // Resources.Load returns null when no levelOverview asset exists, in which case reading
        // text throws.
        TextAsset textAsset = Resources.Load<TextAsset>("levelOverview");
        game.LoadLevelOverviewFromString(textAsset.text);
    }

    private void OnGUI()
    {
        // On a 1280 by 720 screen both factors are about 0.667, so a 194 by 61 button is drawn
        // roughly 129 by 41 pixels; other aspect ratios stretch the layout unevenly.
        scale.x = Screen.width / sWidth;
        scale.y = Screen.height / sHeight;
        scale.z = 1;
        // The previous matrix is kept and restored at the end of OnGUI so the scaling does not
        // carry over into other GUI code.
        svMat = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);

        GUI.DrawTexture(new Rect(0, 0, sWidth, sHeight), bgTexture);
        GUI.DrawTexture(new Rect(598, 30, 724, 362), logoTexture);

        switch (mainMenuName)
        {
            case "Main":
                // Each row's three buttons are 194 wide with 40-unit gaps: at width 1920 they
                // start at x 629, 863 and 1097, the middle one centred on 960.
                if (GUI.Button(new Rect(sWidth / 2 - 194 - 137, sHeight * 0.5f, 194f, 61f), "Normal Mode " + count, style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Normal Mode";
                    // Only this mode calls Initialize; Dark Mode and Endless Mode just change the
                    // page.
                    game.Initialize(settingsPath, GameMode.Normal, 0.05f);
                    count++;
                }
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.5f, 194f, 61f), new GUIContent("Dark Mode " + count, "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Dark Mode";
                    count++;
                }
                if (GUI.Button(new Rect(sWidth / 2 + 97 + 40, sHeight * 0.5f, 194, 61), new GUIContent("Endless Mode", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Endless Mode";
                }

                if (GUI.Button(new Rect(sWidth / 2 - 194 - 137, sHeight * 0.7f, 194, 61), new GUIContent("Shop", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.7f, 194, 61), new GUIContent("Highscore", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth / 2 + 97 + 40, sHeight * 0.7f, 194, 61), new GUIContent("Options", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }

                if (GUI.Button(new Rect(sWidth * 0.1f, sHeight * 0.9f, 194f, 61f), new GUIContent("Credits", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Credit";
                }
                if (GUI.Button(new Rect(sWidth * 0.8f, sHeight * 0.9f, 194f, 61f), new GUIContent("Exit", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    Application.Quit();
                }

                break;
            case "Normal Mode":
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.5f, 194, 61), new GUIContent("Select Level", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Select Level";
                }
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.7f, 194, 61), new GUIContent("Blabla", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth * 0.8f, sHeight * 0.9f, 194f, 61f), new GUIContent("Back", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Main";
                }
                break;
            case "Dark Mode":
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.5f, 194, 61), new GUIContent("Select Level", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.7f, 194, 61), new GUIContent("Blabla", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth * 0.8f, sHeight * 0.9f, 194f, 61f), new GUIContent("Back", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Main";
                }
                break;
            case "Endless Mode":
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.5f, 194, 61), new GUIContent("Select Level", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth / 2 - 97, sHeight * 0.7f, 194, 61), new GUIContent("Blabla", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                }
                if (GUI.Button(new Rect(sWidth * 0.8f, sHeight * 0.9f, 194f, 61f), new GUIContent("Back", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Main";
                }
                break;

            case "Credit":
                // At reference size the group origin is x 679, y 482, so the credit texture and
                // label inside it share local coordinates starting at 0,0.
                GUI.BeginGroup(new Rect(sWidth / 2 - 562 / 2, sHeight * 0.4f + 50, 562, 462));
                GUI.DrawTexture(new Rect(0, 0, 562, 400), creditTexture);
                GUI.Label(new Rect(0, 0, 562, 400), creditText, style2);
                GUI.EndGroup();
                if (GUI.Button(new Rect(sWidth * 0.8f, sHeight * 0.9f, 194f, 61f), new GUIContent("Back", "playHoverSound"), style))
                {
                    GetComponent<AudioSource>().PlayOneShot(buttonSound);
                    mainMenuName = "Main";
                }
                break;

            case "Select Level":

                // The unlocked list is rebuilt on every OnGUI call, so it reflects the game's
                // current unlock state.
                var levels = game.GetAllLevels().Where(l => l.Unlocked);
                List<Level> unlockedLevels = new List<Level>(levels);

                int row = 0;
                int column = 0;
                int buttonSize = 50;
                int buttonEdgeOffset = 15;
                for (int i = 0; i < unlockedLevels.Count; i++)
                {
                    // Each column takes 65 units; the test fires once 30 + 65 * column reaches
                    // 1920, so column 30 moves to the next row and each row holds 30 buttons.
                    if (buttonEdgeOffset * 2 + buttonSize * column + buttonEdgeOffset * column >= sWidth)
                    {
                        row++;
                        column = 0;
                    }

                    // For column 2 in row 1 the button sits at x 145, y 80; these level buttons
                    // use the default skin and play no sound.
                    if (GUI.Button(new Rect(buttonEdgeOffset + buttonSize * column + buttonEdgeOffset * column, buttonEdgeOffset + buttonSize * row + buttonEdgeOffset * row, buttonSize, buttonSize), unlockedLevels[i].Id.ToString()))
                    {
                        // The level is handed to the game and the page reset to Main before scene
                        // 1 loads, so coming back to this menu shows the main page rather than
                        // Select Level.
                        game.LoadLevel(unlockedLevels[i].Id);
                        mainMenuName = "Main";
                        Application.LoadLevel(1);

                    }
                    column++;
                }
                break;
        }
        GUI.matrix = svMat;
    }
}

/*
 * Builds a test menu at start; each CreateButton call makes a parent object with a text child and
 * a texture child, and puts a Button carrying the given callback on the texture child. OnGUI
 * separately draws an immediate-mode button that loads scene index 1, as LoadGame does.
 */
using System;
using UnityEngine;

public class Menu : MonoBehaviour
{
    public Texture Texture;
    public Font font;

    // Use this for initialization
    private void Start()
    {
        CreateButton("Test", new Rect(100, 100, 0, 0), Texture, LoadGame);
        // Each button is shifted down by one texture height; these two get no callback, so
        // touching them does nothing.
        CreateButton("ABC", new Rect(100, 100 + Texture.height, 0, 0), Texture);
        CreateButton("null", new Rect(100, 100 + Texture.height * 2, 0, 0), Texture);
    }

    private void OnGUI()
    {
        GUI.BeginGroup(new Rect(0, 0, 100, 100));
        if (GUI.Button(new Rect(0, 0, 50, 22), "Test"))
        {
            Application.LoadLevel(1);
        }
        GUI.EndGroup();
    }

    private void CreateButton(string text, Rect bounds, Texture texture, Action callback = null)
    {
        GameObject gameObject = new GameObject();
        gameObject.name = "Button";

        #region text
        GameObject textObject = new GameObject();
        textObject.name = "Text";
        textObject.transform.parent = gameObject.transform;

        GUIText textNode = textObject.AddComponent<GUIText>();
        textNode.text = text;
        textNode.transform.Translate(new Vector3(0, 0, 1));
        textNode.font = font;
        textNode.anchor = TextAnchor.MiddleCenter;
        textNode.alignment = TextAlignment.Center;
        textNode.fontSize = 50;
        Vector2 textOffset = new Vector2();
        textOffset.x = bounds.x + texture.width / 2;
        // GUIText measures y upward from the bottom, so y is flipped and centred: with screen
        // height 1080, bounds.y 100 and texture height 60, y becomes 950.
        textOffset.y = Screen.height - bounds.y - texture.height / 2;
        textNode.pixelOffset = textOffset;
        #endregion

        #region texture
        GameObject textureObject = new GameObject();
        textureObject.name = "Texture";
        textureObject.transform.parent = gameObject.transform;

        GUITexture textureNode = textureObject.AddComponent<GUITexture>();
        textureNode.texture = Texture;

        // Width and height start at zero here, so on a 1920 by 1080 screen with a 200 by 60
        // texture they become -1720 and -1020.
        bounds.width = bounds.width - Screen.width + texture.width;
        bounds.height = bounds.height - Screen.height + texture.height;
        bounds.x += Screen.width / 2;
        bounds.y = Screen.height * 1.5f - texture.height - bounds.y;
        textureNode.pixelInset = bounds;

        Button button = textureObject.AddComponent<Button>();
        button.Callback(callback);

        #endregion
    }

    private void LoadGame()
    {
        Application.LoadLevel(1);
    }
}

/// <summary>
/// 
/// テキストファイル、バイナリファイルの読み込みを行うためのクラス
/// 
/// </summary>

using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

using UnityClassExtentions;

/// <summary>
/// Reads files from the streaming assets folder, either as text through a coroutine that hands the
/// result to a callback, or at once as a byte array. It also turns image bytes into a Texture2D and
/// a texture into a Sprite. ReadTextFile only starts _ReadTextFile on this component, so the text
/// arrives in a later frame.
/// </summary>
public class FileManager : UnityClassExtentions.SingletonMonoBehaviour<FileManager> {

	void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnReadEnd(string description)
    {
        
        string[] lists = description.Split('\n');

        foreach(string data in lists)
        {
            Debug.Log("." + data + "\\n");
        }
    }

    public delegate void OnReadFinish(string data);

    public void ReadTextFile(string filepath, OnReadFinish callback = null)
    {
        StartCoroutine(_ReadTextFile(filepath, callback));
    }

    public IEnumerator _ReadTextFile(string filepath, OnReadFinish callback)
    {
        string description = string.Empty;
        string txtBuffer = string.Empty;

        string path = string.Empty;

        // Yielding a plain value makes the coroutine wait one frame.
        yield return 1.0f;

        path = Application.streamingAssetsPath + "/" + filepath;

        Debug.Log("path_LoadCardMasterData = " + path);

        var www = new WWW(path);

        yield return www;

        TextReader txtReader = new StringReader(www.text);
        www.Dispose();

        // Lines are rebuilt with '\n', so every line, including the last, ends with it, and '\r\n'
        // endings become '\n': "a\r\nb" gives "a\nb\n".
        while ((txtBuffer = txtReader.ReadLine()) != null)
        {

            description += txtBuffer + "\n";
        }

        txtReader.Close();

        Debug.Log("description = " + description);

        if(callback != null)
        {
            callback(description);
        }
    }

    public byte[] ReadFile(string filepath)
    {
        string path = string.Empty;

        path = Application.streamingAssetsPath + "/" + filepath;

        //絶対パスで指定
        FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

        byte[] bytes = new byte[fileStream.Length];

        fileStream.Read(bytes, 0, (int)fileStream.Length);

        fileStream.Close();

        return bytes;
    }

    public static Texture2D ToTexture(byte[] data)
    {

        if (data == null) { return null; }

        // LoadImage replaces the 1x1 size with the image's own size; bytes it cannot decode give
        // null.
        Texture2D texture = new Texture2D(1, 1);

        if (texture.LoadImage(data))
        {
            return texture;
        }
        return null;
    }

    public static Sprite ToSprite(Texture2D data)
    {
        if (data == null) { return null; }

        // The sprite covers the whole texture with its pivot at the centre.
        return Sprite.Create(data, new Rect(0, 0, data.width, data.height), Vector2.one / 2);
    }

}

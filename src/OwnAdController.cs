/*
 * Downloads a promo text file from a server and, if the promo number in it differs from the one
 * stored in PlayerPrefs, downloads a matching PNG into a texture. The first line of the file is
 * the promo number and the second is a bundle ID, which also names the image. The coroutines fill
 * the fields, and other code reads them through the properties; IsAdLoaded turns true only after
 * the image arrives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class OwnAdController : SingletonBehaviour<OwnAdController>
{
    private Texture2D texture;
    private bool isAdLoaded = false;
    private bool isPromoteNumberDifferent = false;
    private bool isAdShown = false;
   
    [SerializeField] private string serverURL = "https://data.promo-server.example/promo/android/dialog/";

    private string gameFilename = "archers_en.txt";
    private string promoteAppBundleID = string.Empty;
    private string iosAppID = string.Empty;


    public bool IsAdLoaded
    {
        get
        {
            return isAdLoaded;
        }
    }

    public Texture2D Texture
    {
        get
        {
            return texture;
        }
    }

    public string PromoteAppBundleID
    {
        get
        {
            return promoteAppBundleID;
        }
    }

    public string IosAppID
    {
        get
        {
            return iosAppID;
        }
    }

    public bool IsPromoteNumberDifferent
    {
        get
        {
            return isPromoteNumberDifferent;
        }
        set
        {
            isPromoteNumberDifferent = value;
        }
    }

    public bool IsAdShown
    {
        get
        {
            return isAdShown;
        }
        set
        {
            isAdShown = value;
        }
    }

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
    {
        // DontDestroyOnLoad keeps this object, and any texture it has loaded, alive across scene
        // loads.
        StartCoroutine(_ReadGameFile());
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// _s the read game file.
    /// </summary>
    /// <returns>The read game file.</returns>
    IEnumerator _ReadGameFile()
    {
        string fullURL = serverURL + gameFilename;
        // This check sends a blocking HEAD request, with a timeout of up to 1200 ms, before the
        // coroutine first yields.
        if (!FileExistsInURL(fullURL))
        {
            fullURL = serverURL + gameFilename;
        }
        WWW www = new WWW(fullURL);
        yield return www;
        if (www.error != null) Debug.Log("Error .. " + www.error);
        else
        {
            Debug.Log("www: " + www.text);
            // The text is split on "\r" and "\n" separately, and empty entries are removed, so
            // CRLF endings and blank lines are dropped. For example, "3\r\ncom.x\r\n" becomes
            // ["3", "com.x"]. The indexing below needs at least two non-empty lines.
            List<string> GameFileLines = new List<string>(www.text.Split(new string[] { "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries));

            int promoteNumber;
            bool result = int.TryParse(GameFileLines[0], out promoteNumber);
            isPromoteNumberDifferent = false;
            // If the first line is not numeric, the flag stays false and no image is requested,
            // but the bundle ID is still stored.
            if (result)
            {
               isPromoteNumberDifferent = checkPromoteNumber(promoteNumber);
            }
            promoteAppBundleID = GameFileLines[1];
            if (isPromoteNumberDifferent)
            {
                // The image is only fetched when the promo number changed or was seen for the
                // first time.
                StartCoroutine(_LoadImageIntoTexture());
            }
        }
    }

        /// <summary>
        /// _s the load image into texture.
        /// </summary>
        /// <returns>The load image into texture.</returns>
        IEnumerator _LoadImageIntoTexture()
    {
        // An empty bundle ID skips the download, so IsAdLoaded stays false.
        if (promoteAppBundleID != string.Empty)
        {
            string imageURL = serverURL + promoteAppBundleID + ".png";
            Debug.Log("url: " + imageURL);

            WWW www = new WWW(imageURL);
            yield return www;

            if (www.error == null)
            {
                // The texture is sized from the downloaded image, then filled in place by
                // LoadImageIntoTexture.
                texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
                www.LoadImageIntoTexture(texture);
                isAdLoaded = true;
            }
            else
                Debug.Log("Error .. " + www.error);
        }

    }

    /// <summary>
    /// checks whether adds number is different or not with the helo is PlayerPrefs
    /// </summary>
    /// <returns><c>true</c>, if promote number was checked, <c>false</c> otherwise.</returns>
    /// <param name="promoteNumber">Promote number.</param>
    bool checkPromoteNumber(int promoteNumber)
    {
        bool result = false;
        // On the first run the number is stored, OwnAdInstalled is reset to 0, and true is
        // returned.
        if (!PlayerPrefs.HasKey("promoteNumber"))
        {
            PlayerPrefs.SetInt("promoteNumber", promoteNumber);
            EncryptedPlayerPrefs.SetInt("OwnAdInstalled", 0);
            result = true;
        }
        else if (PlayerPrefs.GetInt("promoteNumber", 1) == promoteNumber)
        {
            // A number equal to the stored one marks OwnAdInstalled as 1 and returns false.
            EncryptedPlayerPrefs.SetInt("OwnAdInstalled", 1);
            result = false;
        }
        else
        {
            // A different number replaces the stored one and resets the flag. For example, stored
            // 3 and server 4 give true, and 4 is saved.
            PlayerPrefs.SetInt("promoteNumber", promoteNumber);
            EncryptedPlayerPrefs.SetInt("OwnAdInstalled", 0);
            result = true;
        }


        return result;
    }

    /// <summary>
    /// checks the file exist or not
    /// </summary>
    /// <returns><c>true</c>, if exists in URL was fileed, <c>false</c> otherwise.</returns>
    /// <param name="url">URL.</param>
    bool FileExistsInURL(string url)
    {
        bool exists = false;

        WebRequest webRequest = WebRequest.Create(url);
        webRequest.Timeout = 1200;
        webRequest.Method = "HEAD";

        HttpWebResponse response = null;

        try
        {
            // Any WebException, such as a 404 or a timeout, leaves exists false. The response is
            // closed in the finally block whether or not the request succeeded.
            response = (HttpWebResponse)webRequest.GetResponse();
            exists = true;
        }
        catch (WebException webException)
        {
            Debug.Log(url + " doesn't exist: " + webException.Message);
        }
        finally
        {
            if (response != null)
            {
                response.Close();
            }
        }

        return exists;
    }
}

/*
 * Shows a profile picture for an id at a given size. It reads a cached image file first; otherwise
 * it asks the Facebook Graph API for the picture URL, downloads the image with WWW in a coroutine
 * and saves the raw bytes to the cache. A cached picture older than
 * Config.profilePictureExpireDays is shown at once and then refreshed from the network. Results
 * that arrive after Clear or after a switch to another id are discarded, and created sprites are
 * destroyed when rejected, replaced or when the component is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using miraTo;
using Ixtefen;

public class PlayerAvatar : MonoBehaviour
{
    private delegate void ImageDownloadCompleted(Sprite sprite, string filename);
    private delegate void ImageDownloadFailed(string filename, string error);

    public string facebookId { get { return _facebookId; } }

    [Header("Linked Objects")]
    public SpriteRenderer picRenderer;

    [Header("Sprites")]
    public Sprite defaultAvatar;

    /// <summary>
    /// True between an Init and a Clear; late load callbacks check it before showing their sprite.
    /// </summary>
    private bool init = false;
    private string _facebookId;
    private string _cachePath;
    private int _picWidth;
    private int _picHeight;
    /// <summary>
    /// The last sprite this component created and accepted; it and its texture are destroyed when
    /// replaced or in OnDestroy.
    /// </summary>
    private Sprite _loadedSprite;

    protected virtual void Awake()
    {
    }

    public virtual void Init(string facebookId, int width, int height)
    {
        // A request with the same id and size as the current one does nothing. After Clear the id
        // is null, so the same request loads again.
        if (_facebookId == facebookId && _picWidth == width && _picHeight == height)
        {
            return;
        }

        init = true;
        _facebookId = facebookId;
        _picWidth = width;
        _picHeight = height;
        // One cache file per id and size: id 42 at 100 by 100 becomes the cache directory path
        // followed by 42_100x100.
        _cachePath = FileUtils.GetFullPath(Config.profilePictureCachePath) + facebookId + "_" + _picWidth + "x" + _picHeight;

        if (name != null && IsCacheExists(_cachePath))
        {
            LoadFromCache(
                facebookId,
                _cachePath,
                OnCacheLoadCompleted,
                OnCacheLoadFailed
            );
        }
        else
        {
            DownloadFromFacebook(facebookId, _cachePath, _picWidth, _picHeight);
        }
    }

    /// <summary>
    /// The caller's sprite is not tracked in _loadedSprite, so it is not destroyed here. The null
    /// id also makes any pending download for an earlier id be discarded.
    /// </summary>
    public void Init(Sprite avatarSprite)
    {
        init = true;
        _facebookId = null;

        SetProfilePicture(avatarSprite);
    }

    public virtual void Clear()
    {
        if (!init)
        {
            return;
        }

        // Clearing the id makes in-flight downloads fail the id check in OnDownloadCompleted; the
        // last loaded sprite stays owned until the next load or OnDestroy.
        init = false;
        _facebookId = null;
        if (defaultAvatar != null)
        {
            SetProfilePicture(defaultAvatar);
        }
    }

    protected virtual void OnDownloadCompleted(Sprite sprite, string filename)
    {
        // filename carries the id that DownloadFromFacebook passed along, so a result for a
        // previous id, or one arriving after Clear, is destroyed instead of shown.
        if (init && filename == _facebookId)
        {
            SetLoadedSprite(sprite);
        }
        else
        {
            DestroySprite(sprite);
        }
    }

    private void SetLoadedSprite(Sprite sprite)
    {
        // The new sprite goes on the renderer before the old owned one is destroyed, so the
        // renderer is never left holding a destroyed sprite.
        SetProfilePicture(sprite);
        DestroySprite(_loadedSprite);
        _loadedSprite = sprite;
    }

    private static void DestroySprite(Sprite sprite)
    {
        if (sprite != null)
        {
            Destroy(sprite.texture);
            Destroy(sprite);
        }
    }

    private void OnDestroy()
    {
        DestroySprite(_loadedSprite);
        _loadedSprite = null;
    }

    protected virtual void OnDownloadFailed(string filename, string error)
    {

    }

    private void DownloadFromFacebook(string facebookId, string cachePath, int width, int height)
    {
        var picUri = GetInitialPictureURL(facebookId, width, height);
        if (picUri != null)
        {
            DownloadProfilePic(picUri,
            OnDownloadCompleted,
            OnDownloadFailed,
            facebookId,
            cachePath);
        }
    }

    /// <summary>
    /// Id 42 with width and height 100 gives
    /// /42/picture?g&amp;width=100&amp;height=100&amp;redirect=false. Because redirect is always
    /// appended, the query string is never empty.
    /// </summary>
    private string GetInitialPictureURL(
        string facebookID,
        int? width = null,
        int? height = null,
        string type = null)
    {
        string result = string.Format("/{0}/picture", facebookID);

        // create the querystring that FB desires from the individual picture properties.
        string queryString =
            width != null ? "&width=" + width : string.Empty;
        queryString +=
            height != null ? "&height=" + height : string.Empty;
        queryString +=
            type != null ? "&type=" + type : string.Empty;
        queryString += "&redirect=false"; // so we can access the URL for use elsewhere
        // if we actually have a querystring to tack on, then do so now
        if (!queryString.Equals(string.Empty))
            result = result + "?g" + queryString;

        return result;
    }

    private void DownloadProfilePic(string url, ImageDownloadCompleted onSuccess, ImageDownloadFailed onError, string name, string cachePath)
    {
        FB.API(url, HttpMethod.GET, delegate (IGraphResult result) {
            if (result.Error != null)
            {
                Debug.Log("Download Image Error: " + result.Error);
                onError(name, result.Error);
                return;
            }

            var imgUrl = DeserializePictureURLString(result.RawResult);
            // this != null uses Unity's destroyed-object check, so a response that arrives after
            // the component is gone starts no coroutine. An empty or missing URL ends the load
            // without a callback.
            if (!string.IsNullOrEmpty(imgUrl) && this != null)
            {
                StartCoroutine(_DownloadImage(imgUrl, onSuccess, onError, name, cachePath));
            }

        }
        );
    }

    private string DeserializePictureURLString(string response)
    {
        return DeserializePictureURLObject(Facebook.MiniJSON.Json.Deserialize(response));
    }

    private string DeserializePictureURLObject(object pictureObj)
    {
        var dict = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];

        object imgUrl;
        if (dict.TryGetValue("url", out imgUrl))
        {
            return (string) imgUrl;
        }

        return null;
    }

    private IEnumerator _DownloadImage(string url, ImageDownloadCompleted onSuccess, ImageDownloadFailed onError, string name, string cachePath)
    {
        WWW www = new WWW(url);
        yield return www;
        // Without a name, the last URL segment is used: .../pics/a.jpg gives a.jpg.
        var filename = string.IsNullOrEmpty(name) ? GetFilename(url) : name;
        if (string.IsNullOrEmpty(www.error))
        {
            var texture = new Texture2D(1, 1); // size will be override by loadImage
            www.LoadImageIntoTexture(texture);
            var image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            image.name = "From web";

            try
            {
                // The raw downloaded bytes are cached as they are, and LoadFromCache later decodes
                // them with LoadImage.
                File.WriteAllBytes(cachePath, www.bytes);
            }
            catch (System.Exception e)
            {
                onError(filename, e.Message);
            }
            // A failed cache write is reported through onError, yet the sprite is still delivered
            // through onSuccess.
            onSuccess(image, filename);
        }
        else
        {
            onError(filename, www.error);
        }
    }

    private static string GetFilename(string url)
    {
        return url.Substring(url.LastIndexOf("/") + 1);
    }

    private void LoadFromCache(string name, string cachePath, ImageDownloadCompleted onSuccess, ImageDownloadFailed onError)
    {
        byte[] bytes = null;
        try
        {
            // Any read exception leads to the onError path, and OnCacheLoadFailed answers it with
            // a network download.
            bytes = File.ReadAllBytes(cachePath);
        }
        catch (System.Exception)
        {
            bytes = null;
        }

        if (bytes != null)
        {
            var texture = new Texture2D(1, 1); // size will be override by loadImage
            texture.LoadImage(bytes);
            var image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            image.name = "From cache";

            onSuccess(image, name);
        }
        else
        {
            onError(name, "Cache Load Error");
        }
    }

    protected virtual void OnCacheLoadCompleted(Sprite sprite, string filename)
    {
        // Only init is checked here, not the id; a stale cache still triggers a download, whose
        // result replaces this sprite.
        if (init)
        {
            SetLoadedSprite(sprite);
        }
        else
        {
            DestroySprite(sprite);
        }

        if (!IsCacheNew(_cachePath))
        {
            DownloadFromFacebook(_facebookId, _cachePath, _picWidth, _picHeight);
        }
    }

    protected virtual void OnCacheLoadFailed(string filename, string error)
    {
        DownloadFromFacebook(_facebookId, _cachePath, _picWidth, _picHeight);
    }

    private static bool IsCacheExists(string cachePath)
    {
        return cachePath != null && File.Exists(cachePath);
    }

    private static bool IsCacheNew(string cachePath)
    {
        if (cachePath == null || !File.Exists(cachePath))
        {
            return false;
        }

        // With an expiry of 7 days, a file written 3 days ago counts as new, while one written 8
        // days ago triggers a refresh.
        return (System.DateTime.Now - File.GetLastWriteTime(cachePath)).TotalDays <= Config.profilePictureExpireDays;
    }

    protected virtual void SetProfilePicture(Sprite sprite)
    {
        picRenderer.sprite = sprite;
    }
}

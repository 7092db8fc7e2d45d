/*
 * Sets the about popup's app name and version-with-build labels on Awake; Init points the scroller
 * at the main camera and gives it a fixed content size.
 */
using UnityEngine;
using TMPro;

public class AboutContent : PopupContent
{
    [Header("Linked Objects")]
	public Scroller scroller;
    public TextMeshPro labelAppName;
    public TextMeshPro labelVersion;

	public void Init ()
	{
    	scroller.SetScrollCamera(Camera.main);
    	scroller.contentSize = 12f;
	}

    void Awake()
    {
        labelAppName.text = BundleInfo.productName;
        labelVersion.text = BundleInfo.version + " (" + BundleInfo.buildNumber + ")";
    }
}

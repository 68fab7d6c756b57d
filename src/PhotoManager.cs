/*
 * Captures the screen into a texture and shows it in a photo frame sized to its aspect. It then
 * writes the image as a time-stamped PNG under persistent data and to a fixed Screenshot.png, adds
 * it to the Android gallery and tells the game manager. The save coroutine can be held between
 * capture and writing: SavePictureWait sets a hold that UnwaitSave releases, and photoSaveWaiting
 * reports while the hold is on. Awake asserts that only one instance exists.
 */
using UnityEngine;
using System.Collections;

public class PhotoManager : MonoBehaviour 
{
	private const string PHOTO_PATH = @"";
	private const string PHOTO_FILENAME = "BingBaking";
	
	public static string defaultScreenshotLocation;
	public Texture2D currentImage;

    public GameObject photoFrame;
    public GameObject photoFrameFrame;
    public GameObject photoFramePicture;
    private float baseVerticalScale;

    private bool photoSaveWait;
    public bool photoSaveWaiting;

	public static PhotoManager sInst;
	
	private void Awake()
	{
		Global.Assert(sInst==null, "Singleton fail. Instance already exists: "+sInst);
		sInst = this;
		
		defaultScreenshotLocation = Application.persistentDataPath+"/Screenshot.png";

        baseVerticalScale = photoFrameFrame.transform.localScale.y;
	}
	
    public void SavePictureWait()
    {
        photoSaveWait = true;
        SavePicture();
    }

    public void UnwaitSave()
    {
        photoSaveWait = false;
    }
	
	public void SavePicture()
	{
		Rect captureRect = new Rect(0, 0, Screen.width, Screen.height);

        string savepath = string.Empty;
        // Names have one-second resolution, so two captures in the same second write the same
        // file.
        string filename = string.Format("{0}_{1}.png", PHOTO_FILENAME, System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

        StartCoroutine(saveScreenshotToSDCard((path) =>
		{
            bool didSave = EtceteraAndroid.saveImageToGallery(path, "Bing Baking");
            Global.DebugLog("did save to gallery: "+didSave);
            SavedPicture();
		}, captureRect, savepath, filename, defaultScreenshotLocation));	
	}

    private IEnumerator saveScreenshotToSDCard(System.Action<string> completionHandler, Rect clipper, string savepath, string filename, string backupLocation)
    {
        // ReadPixels must run after rendering finishes, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        //Get pixels
        GetCaptureArea(clipper);

        photoFramePicture.renderer.material.mainTexture = currentImage;

        float aspect = (float)currentImage.width / (float)currentImage.height;
        // Width follows the image's aspect at a fixed height: a 1920x1080 capture makes the frame
        // 1.78 times its base height wide.
        photoFrameFrame.transform.localScale = new Vector3(baseVerticalScale * aspect, baseVerticalScale, 1);

        photoSaveWaiting = true;
        // Polls once a frame until UnwaitSave clears the hold.
        while (photoSaveWait)
        {
            yield return new WaitForEndOfFrame();            
        }
        photoSaveWaiting = false;
        //Write PNG
        byte[] bytes = currentImage.EncodeToPNG();
        string path = System.IO.Path.Combine(Application.persistentDataPath + savepath, filename);
        System.IO.File.WriteAllBytes(path, bytes);
        if (backupLocation.Length > 0)
        {
            System.IO.File.WriteAllBytes(backupLocation, bytes);
        }
        Global.DebugLog("Saving to SD success: " + System.IO.File.Exists(path) + "  Path: " + path);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        //Callback
        completionHandler(path);
    }

	private void GetCaptureArea(Rect clippedRegion)
	{
		// The last photo's texture is freed before the next is made.
		if (currentImage != null)
			Destroy(currentImage);
		// Sized to the clip rect, at three bytes per pixel with no alpha and no mipmaps.
		currentImage = new Texture2D((int)clippedRegion.width, (int)clippedRegion.height, TextureFormat.RGB24, false);
		currentImage.ReadPixels(clippedRegion, 0, 0, false);
		currentImage.Apply();
	}
	
	private void SavedPicture()
	{
        GameManager.sInst.Event_PhotoTaken();
	}

    public void ShowPhotoFrame(bool show)
    {
        if (show)
        {
            photoFrame.SetActive(true);
            photoFrame.GetComponent<Animator>().StopPlayback();
            photoFrame.GetComponent<Animator>().Play("PhotoShow");

        }
        else
        {
            photoFrame.GetComponent<Animator>().Play("PhotoHide");
        }
    }
	
}

/*
 * Captures a 360 image through I360Render and, when bytes come back, writes it under
 * persistentDataPath/Screenshots with a counter in the name. It also builds a Texture2D and a
 * centred sprite, which the getters return. count rises only on a successful capture, so file
 * names run 0, 1, 2 for each component.
 */
using UnityEngine;
using System.IO;
using DORRATEC;

public class FullRoomCapture : MonoBehaviour
{

    #region Variables

    [SerializeField]
    public string path;
    [SerializeField]
    private Texture2D panoTexture;
    [SerializeField]
    private Sprite spr;
   
    public int imageWidth = 4096;

    public bool saveAsJPEG = true;
 
    //screenshot
    private int count;

    #endregion

    private void Capture360ScreenShoot()
    {

        Take360ScreenShootOfRoom();
    }

    public void Take360ScreenShootOfRoom()
    {
        byte[] bytes = I360Render.Capture(imageWidth, saveAsJPEG);

        if (bytes != null)
        {
            // saveAsJPEG picks the extension; the first JPEG capture is named "360render 0.jpeg".
            path = Path.Combine(Application.persistentDataPath, "Screenshots", "360render " + count + (saveAsJPEG ? ".jpeg" : ".png"));

           
      
            RenderTexture tempTexture = RenderTexture.GetTemporary(4096, 2048, 0, RenderTextureFormat.ARGBHalf);

            panoTexture = Utils.ToTexture2D(tempTexture);
            RenderTexture.ReleaseTemporary(tempTexture);
           
            Rect rec = new Rect(0, 0, panoTexture.width, panoTexture.height);
        
            spr = Sprite.Create(panoTexture, rec, new Vector2(0.5f, 0.5f), 100);

            //SAVE THE IMAGE SO WE CAN LOOP AND USE THIS TEXTURE FOR THE BACKDROP
            Utils.SaveTextureToFile(panoTexture, path, DORRATEC.Utils.DorratecSupportedImageFormat.PNG);

            //save the actual file
            File.WriteAllBytes(path, bytes);


            Debug.Log(string.Format("360 render saved to {0}", path));
            count++;
        }
    }

    /// <summary>
    /// Returns what the last successful capture built, or the serialized value before any capture.
    /// </summary>
    public Texture2D Get360AsTexture()
    {
        return panoTexture;
    }

    public Sprite Get360AsSprite()
    {
        return spr;
    }
}

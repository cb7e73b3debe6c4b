/*
 * Makes screenshots with real transparency by rendering Camera.main twice, over black and then
 * over white, and comparing the two reads pixel by pixel. The camera's clear flags and background
 * colour are restored afterwards. The white-pass texture becomes the result, which the caller owns
 * and must destroy, as the file-saving overload does.
 */
using UnityEngine;
using System.IO;

public class zzTransparencyCapture {

    public static Texture2D capture(Rect pRect) {

	    Camera lCamera = Camera.main;
        
        CameraClearFlags storedClearFlags = lCamera.clearFlags;
        Color storedBackgroundColor = lCamera.backgroundColor;     

        lCamera.clearFlags = CameraClearFlags.SolidColor;  
        lCamera.backgroundColor = Color.black; 
        lCamera.Render(); 
        // Each read follows its render at once, so the two images differ only in background.
        Texture2D lImageWhenBlack = captureView( pRect);

        lCamera.backgroundColor = Color.white; 
        lCamera.Render(); 
        Texture2D lImageWhenWhite = captureView( pRect);

        Texture2D lImageFinal;
        for (int x = 0; x < lImageWhenWhite.width; x++) {
            for (int y = 0; y < lImageWhenWhite.height; y++) {
                Color lColorWhenBlack 	= lImageWhenBlack.GetPixel( x, y );
                Color lColorWhenWhite 	= lImageWhenWhite.GetPixel( x, y );    

                // Pixels whose black-pass value is exactly Color.clear keep their white-pass
                // value.
                if (lColorWhenBlack != Color.clear) 
                {
                    lImageWhenWhite.SetPixel( x, y, getColor( lColorWhenBlack, lColorWhenWhite ));
                }
            }
        }
        lImageWhenWhite.Apply();
      		
        lImageFinal = lImageWhenWhite;

        Object.DestroyImmediate(lImageWhenBlack);
        lCamera.backgroundColor = storedBackgroundColor;
        lCamera.clearFlags = storedClearFlags;
		return lImageFinal;
    }


    public static Texture2D captureScreenshot() {
        return capture(new Rect(0, 0, Screen.width, Screen.height));
    }


    public static void captureScreenshot( string pFileName ) {
        Texture2D lCapture = captureScreenshot ();
        try
        {
            // A relative name resolves against the working directory, and FileMode.Create
            // overwrites an existing file.
            using(FileStream fileStream = new FileStream(pFileName, FileMode.Create))
            {
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                binaryWriter.Write(lCapture.EncodeToPNG());
            }
        }            
        finally
        {
            // The capture is released even when writing fails.
            Object.DestroyImmediate(lCapture);
        }
    }


    private static Color getColor( Color pColorWhenBlack, Color pColorWhenWhite ){
        // Alpha comes from the red channel only. Colour is un-premultiplied, so getAlpha's example
        // gives 0.3/0.5 = 0.6.
        float lAlpha = getAlpha( pColorWhenBlack.r, pColorWhenWhite.r );
        // A pixel that shows only the background is fully transparent and has no colour to recover.
        if (lAlpha <= 0f)
            return Color.clear;
        return new Color( 
            pColorWhenBlack.r / lAlpha, 
            pColorWhenBlack.g / lAlpha, 
            pColorWhenBlack.b / lAlpha, 
            lAlpha 
        );
    }

    /// <summary>
    /// A background pixel goes from 0 to 1 between passes, which gives alpha 0, and an opaque pixel
    /// stays the same, which gives 1; black 0.3 and white 0.8 give 0.5.
    /// </summary>
    private static float getAlpha( float pColorWhenZero, float pColorWhenOne ){
        return 1.0f + pColorWhenZero - pColorWhenOne;
    }

    private static Texture2D captureView(Rect pRect){
        
        Texture2D lImageTaken = new Texture2D( 
            (int)pRect.width, 
            (int)pRect.height, 
            TextureFormat.ARGB32, 
            false 
        );       

        // ReadPixels copies pRect from the active render target into the texture at (0, 0).
        lImageTaken.ReadPixels( pRect, 0, 0, false);		
		
        return lImageTaken;
    }

}

using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using Renrebex.Game;
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Renrebex.Game
{
    /// <summary>
    /// Unity scene shell for the main game: opens the native news view and binds the manual news
    /// image to every news image slot.
    /// </summary>
    public class GameController : SceneController
    {
        [SerializeField] public List<RawImage> NewsImages;
        public GameObject[] newsButtonObject;

        public void OpenSettings()
        {
            SceneManager.LoadScene("Settings");
        }
        public void OpenNews()
        {
            Main.NativeInterface.News.Show();
        }

        /// <summary>
        /// All news buttons are shown first, then hidden again if the image at imagePath cannot be
        /// read, so a failed load leaves no button pointing at an empty image.
        /// </summary>
        protected override void OnManualNewsReady(string imagePath)
        {
            base.OnManualNewsReady(imagePath);

            //Make Sure that News Buttons are visible
            foreach (var t in newsButtonObject)
            {
                t.SetActive(true);
            }

            //Load Texture
            var texture = LoadTexture(imagePath);

            //If News image is not ready/found disable the buttons
            foreach (var image in NewsImages)
            {
                // With an empty NewsImages list this check never runs, so the buttons stay visible
                // even when the texture is null.
                if (!texture)
                {
                    DebugPrint.Print(">>> NO TEXTURE for news button");
                    for (int i=0; i<newsButtonObject.Length; i++)
                    {
                        newsButtonObject[i].SetActive(false);
                    }

                    break;
                }

                image.texture = texture;
            }

            DebugPrint.Print($"Loaded image from: {imagePath}, texture: {texture}");
        }

        

        /// <summary>
        /// Returns null when the file is missing or not an image; the 2x2 size is only a placeholder, since
        /// LoadImage resizes the texture to the decoded image.
        /// </summary>
        static Texture2D LoadTexture(string filePath)
        {
            if (!File.Exists(filePath))
            {
                DebugPrint.Print("Image doesn't exist: " + filePath);
                return null;
            }

            DebugPrint.Print("Loading image from: " + filePath);

            var fileData = File.ReadAllBytes(filePath);
            var tex = new Texture2D(2, 2);
            if (!tex.LoadImage(fileData))
            {
                return null;
            }

            return tex;
        }
    }
}

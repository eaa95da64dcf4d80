using System.Drawing.Design;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// Holds the editor of image values.
    /// </summary>
    public static class ImageColumn
    {
        /// <summary>
        /// Edits an image: opens a file dialog and loads the chosen image.
        /// </summary>
        public class DesignImageEditor : ImageEditor
        {
        }
    }
}

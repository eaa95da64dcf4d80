using System.Drawing;

namespace JalveVex.Windows.Forms.Grids
{
    /// <summary>
    /// A column that paints an image in the middle of its cells.
    /// </summary>
    public abstract class GraphicsColumn : Column
    {
        ///<summary>
        ///Class constructor.
        ///</summary>
        protected GraphicsColumn()
        {
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">Name part.</param>
        protected GraphicsColumn(string name)
            : base(name)
        {
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">Name part.</param>
        /// <param name="fieldName">FieldName (the name of valuetable Column) property.</param>
        protected GraphicsColumn(string name, string fieldName)
            : base(name, fieldName)
        {
        }

        /// <summary>
        /// The size of the images that the cells show.
        /// </summary>
        protected abstract Size GetImagesSize();

        /// <summary>
        /// Paints the content of the cell.
        /// </summary>
        /// <param name="dci">The cell.</param>
        /// <param name="bkBrush">The column's background, where the grid's selection is not wanted.</param>
        /// <param name="foreColor">The colour of the cell's text.</param>
        protected abstract void PaintTextInCell(CellDrawInfo dci, Brush bkBrush, Color foreColor);

        /// <summary>
        /// The rectangle that an image takes, centred in the cell.
        /// </summary>
        /// <param name="image">The image, or null for the size of the column's images.</param>
        /// <param name="cellRect">The cell.</param>
        protected Rectangle GetImageRectangle(Image image, Rectangle cellRect)
        {
            Size size = image != null ? image.Size : GetImagesSize();
            return new Rectangle(cellRect.X + (cellRect.Width - size.Width) / 2,
                cellRect.Y + (cellRect.Height - size.Height) / 2, size.Width, size.Height);
        }

        public override void PaintCellValue(CellDrawInfo dci)
        {
            using (Brush bkBrush = new SolidBrush(GetCellBackColor()))
            {
                PaintTextInCell(dci, bkBrush, GetCellForeColor(dci));
            }
        }
    }
}

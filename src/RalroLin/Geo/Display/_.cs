using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;
using 뵊;

namespace AlnoNor
{
    internal class ResizePanel
    {
        private DisplayBitmap bitmapImage;

        private void LoadBitmap(RhinoView rhinoView)
        {
            Bitmap bitmap = (볱.뵊() ? 볦.뵆() : 볦.봚());
            float num = (float)((double)rhinoView.Bounds.Height - 100.0) / 831f;
            if (num < 1f)
            {
                Bitmap bitmap2 = new Bitmap(bitmap, new Size((int)(626f * num), (int)(831f * num)));
                bitmap.Dispose();
                bitmap = bitmap2;
            }
            bitmapImage = new DisplayBitmap(bitmap);
            bitmap.Dispose();
        }

        public void Open(RhinoView rhinoView)
        {
            if (bitmapImage == null)
            {
                LoadBitmap(rhinoView);
            }
        }

        public void TryClose(out bool state)
        {
            state = bitmapImage != null;
            if (state)
            {
                bitmapImage.Dispose();
                bitmapImage = null;
            }
        }

        public void Draw(DisplayPipeline displayPipeline)
        {
            if (bitmapImage != null)
            {
                displayPipeline.DrawBitmap(bitmapImage, 50, 50);
            }
        }

        public void Close()
        {
            bitmapImage?.Dispose();
        }
    }
}

using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace AlnoNor
{
    internal class GuideImageOverlay
    {
        private DisplayBitmap bitmapImage;

        private void LoadBitmap(RhinoView rhinoView)
        {
            Bitmap bitmap = (Messages.IsKorean() ? ImageResources.GuideImageKorean() : ImageResources.GuideImage());
            float scale = (float)(rhinoView.Bounds.Height - 100.0) / 831f;
            if (scale < 1f)
            {
                Bitmap scaledBitmap = new Bitmap(bitmap, new Size((int)(626f * scale), (int)(831f * scale)));
                bitmap.Dispose();
                bitmap = scaledBitmap;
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

        public void TryClose(out bool closed)
        {
            closed = bitmapImage != null;
            if (closed)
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

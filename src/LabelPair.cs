using System;
using System.Drawing;

namespace AlnoNor
{
    internal readonly struct LabelPair : ILayoutItem
    {
        private readonly LabelWidget right;

        private readonly LabelWidget left;

        public int GetOrder() => left.GetOrder();

        public PointF GetOffset() => left.GetOffset();

        public float GetWidth() => right.GetWidth() + left.GetWidth() + OverlayPanel.Spacing;

        public float GetHeight() => Math.Max(right.GetHeight(), left.GetHeight());

        public LabelPair(LabelWidget right, LabelWidget left)
        {
            this.right = right;
            this.left = left;
        }

        public void SetWidth(float width)
        {
            float height = GetHeight();
            float extra = width - GetWidth();
            if (extra > 0f)
            {
                float difference = left.GetWidth() - right.GetWidth();
                if (difference > 0f)
                {
                    if (extra <= difference)
                    {
                        right.Resize(right.GetWidth() + extra, height);
                        return;
                    }
                    float leftGrowth = (extra - difference) / 2f;
                    float rightGrowth = (extra + difference) / 2f;
                    left.Resize(left.GetWidth() + leftGrowth, height);
                    right.Resize(right.GetWidth() + rightGrowth, height);
                    return;
                }
                difference = -difference;
                if (extra <= difference)
                {
                    left.Resize(left.GetWidth() + extra, height);
                    return;
                }
                float rightShare = (extra - difference) / 2f;
                float leftShare = (extra + difference) / 2f;
                right.Resize(right.GetWidth() + rightShare, height);
                left.Resize(left.GetWidth() + leftShare, height);
            }
        }

        public void SetOffset(float x, float y)
        {
            left.SetOffset(new PointF(x, y));
            right.SetOffset(new PointF(x + left.GetWidth() + OverlayPanel.Spacing, y));
        }
    }
}

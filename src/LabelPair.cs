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

        public float GetWidth() => ((Widget)right).GetWidth() + ((Widget)left).GetWidth() + OverlayPanel.Spacing;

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
                float difference = ((Widget)left).GetWidth() - ((Widget)right).GetWidth();
                if (difference > 0f)
                {
                    if (extra <= difference)
                    {
                        right.Resize(((Widget)right).GetWidth() + extra, height);
                        return;
                    }
                    float leftGrowth = (extra - difference) / 2f;
                    float rightGrowth = (extra + difference) / 2f;
                    left.Resize(((Widget)left).GetWidth() + leftGrowth, height);
                    right.Resize(((Widget)right).GetWidth() + rightGrowth, height);
                    return;
                }
                difference = -difference;
                if (extra <= difference)
                {
                    left.Resize(((Widget)left).GetWidth() + extra, height);
                    return;
                }
                float rightShare = (extra - difference) / 2f;
                float leftShare = (extra + difference) / 2f;
                right.Resize(((Widget)right).GetWidth() + rightShare, height);
                left.Resize(((Widget)left).GetWidth() + leftShare, height);
            }
        }

        public void SetOffset(float x, float y)
        {
            left.SetOffset(new PointF(x, y));
            right.SetOffset(new PointF(x + ((Widget)left).GetWidth() + OverlayPanel.Spacing, y));
        }
    }
}

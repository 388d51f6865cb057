using System;
using System.Drawing;

namespace 뵊
{
    internal readonly struct 봦 : 뵔
    {
        private readonly 봅 right;

        private readonly 봅 left;

        public int 뵊() => left.ff();

        public PointF 뵆() => left.뵜();

        public float 봕() => ((본)right).봚() + ((본)left).봚() + 뵈.dj;

        public float 봚() => Math.Max(right.뵆(), left.뵆());

        public 봦(봅 right, 봅 left)
        {
            this.right = right;
            this.left = left;
        }

        public void 뵊(float width)
        {
            float height = 봚();
            float extra = width - 봕();
            if (extra > 0f)
            {
                float difference = ((본)left).봚() - ((본)right).봚();
                if (difference > 0f)
                {
                    if (extra <= difference)
                    {
                        right.뵊(((본)right).봚() + extra, height);
                        return;
                    }
                    float leftGrowth = (extra - difference) / 2f;
                    float rightGrowth = (extra + difference) / 2f;
                    left.뵊(((본)left).봚() + leftGrowth, height);
                    right.뵊(((본)right).봚() + rightGrowth, height);
                    return;
                }
                difference = -difference;
                if (extra <= difference)
                {
                    left.뵊(((본)left).봚() + extra, height);
                    return;
                }
                float rightShare = (extra - difference) / 2f;
                float leftShare = (extra + difference) / 2f;
                right.뵊(((본)right).봚() + rightShare, height);
                left.뵊(((본)left).봚() + leftShare, height);
            }
        }

        public void 뵊(float x, float y)
        {
            left.봕(new PointF(x, y));
            right.봕(new PointF(x + ((본)left).봚() + 뵈.dj, y));
        }
    }
}

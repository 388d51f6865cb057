namespace 뵊
{
    internal interface 뵔
    {
        int 뵊();

        float 봕();

        float 봚();

        System.Drawing.PointF 뵆();

        void 뵊(float width);

        void 뵊(float x, float y);
    }
}

namespace AlnoNor
{
    internal interface ILayoutItem
    {
        int GetOrder();

        float GetWidth();

        float GetHeight();

        System.Drawing.PointF GetOffset();

        void SetWidth(float width);

        void SetOffset(float x, float y);
    }
}

namespace 뵊
{
    /// <summary>An item of a column of the overlay panel (a label, or a pair of labels side by side): its order, size and offset.</summary>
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

namespace QExport
{
    /// <summary>
    /// The first three fields of the terminal's tick record, in its layout.
    /// </summary>
    public struct MqlTick
    {
        public long Time;
        public double Bid;
        public double Ask;
    }
}

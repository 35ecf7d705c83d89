namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// A range of rows of a search result, from the first to the last row, both included and
    /// counted from 0; (-1, -1) stands for no rows.
    /// </summary>
    public class Range
    {
        private readonly int _From;
        private readonly int _To;

        public Range(int from, int to)
        {
            _From = from;
            _To = to;
        }

        public int From
        {
            get { return _From; }
        }

        public int To
        {
            get { return _To; }
        }
    }
}

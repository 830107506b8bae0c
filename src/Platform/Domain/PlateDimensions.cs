namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Number of columns and rows of wells of a plate.
    /// </summary>
    public class PlateDimensions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlateDimensions" /> class.
        /// </summary>
        /// <param name="columns">Number of columns.</param>
        /// <param name="rows">Number of rows.</param>
        public PlateDimensions(int columns, int rows)
        {
            this.Columns = columns;
            this.Rows = rows;
        }

        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        public int Columns { get; }

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        public int Rows { get; }
    }
}

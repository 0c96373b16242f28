namespace Dragonfly
{
    /// <summary>
    /// A named outline as JSON stores it: the points' X and Y coordinates (e.g. a vehicle's chassis).
    /// </summary>
    public class xVertexData
    {
        /// <summary>
        /// X and Y are parallel: point i is (X[i], Y[i]).
        /// </summary>
        public string Name;
        public float[] X;
        public float[] Y;
    }
}

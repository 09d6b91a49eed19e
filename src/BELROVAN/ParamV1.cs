namespace BELROVAN
{
    /// <summary>
    /// A pair of values: a search condition (variable name, "=value"), or a found file (path, ...).
    /// </summary>
    public class ParamV1
    {
        public object Item1 { get; set; }

        public object Item2 { get; set; }
    }
}

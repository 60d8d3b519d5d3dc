namespace IntexWELib
{
    /// <summary>
    /// A stock transaction code, whether it adds to (+) or takes from (-) stock, and its name.
    /// </summary>
    public class TrisType
    {
        public string Code;
        public string Sign;
        public string Description;

        public TrisType(string code, string sign, string description)
        {
            this.Code = code;
            this.Sign = sign;
            this.Description = description;
        }
    }
}

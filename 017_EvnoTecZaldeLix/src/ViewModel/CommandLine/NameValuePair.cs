namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// Pairs a display name with an untyped value. Value may hold any object, including null.
    /// </summary>
    public class NameValuePair
    {
        public string Name { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NameValuePair"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public NameValuePair(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}

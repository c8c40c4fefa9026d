namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// Defines a namespace and assembly for use in preview rules. 
    /// </summary>
   public class AssemblyReference
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the CLR namespace. 
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Gets or sets the name of the assembly which needs to be dynamically
        /// loaded so that the <see cref="Namespace"/> can be accessed within the 
        /// preview rule. 
        /// </summary>
        public string Assembly { get; set; }
        #endregion
    }
}

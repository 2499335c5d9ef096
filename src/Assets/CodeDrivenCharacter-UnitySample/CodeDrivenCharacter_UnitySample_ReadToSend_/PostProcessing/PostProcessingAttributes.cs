namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// A property attribute to set a custom getter and setter.
    /// </summary>
    public sealed class GetSetAttribute : PropertyAttribute
    {
        /// <summary>
        /// The name of the property or field that needs to be tracked.
        /// </summary>
        public readonly string name;

        /// <summary>
        /// Internal flag used to track whether or not the value has been updated.
        /// </summary>
        public bool dirty;

        /// <summary>
        /// Sets a custom getter and setter to be used instead of the property or
        /// field.
        /// </summary>
        /// <param name="name">The name of the property or field that needs to be
        /// tracked.</param>
        public GetSetAttribute(string name)
        {
            // name is kept as given, and only code reading this attribute matches it to a member.
            this.name = name;
        }
    }

    /// <summary>
    /// A property attribute to enforce a minimum-only constraint on a float
    /// field.
    /// </summary>
    public sealed class MinAttribute : PropertyAttribute
    {
        /// <summary>
        /// The minimum value supported by the field.
        /// </summary>
        public readonly float min;

        /// <summary>
        /// Sets a minimum-only constraint on a float field.
        /// </summary>
        /// <param name="min">The minimum value the field can take.</param>
        public MinAttribute(float min)
        {
            // min is only stored here. This attribute declares the bound and clamps nothing
            // itself.
            this.min = min;
        }
    }

    /// <summary>
    /// A property attribute to be used along with FFX.Trackball
    /// </summary>
    public sealed class TrackballAttribute : PropertyAttribute
    {
        /// <summary>
        /// The name of the method used to process and display the FFX.Trackball
        /// control.
        /// </summary>
        public readonly string method;
        
        /// <summary>
        /// A property attribute to be used along with FFX.Trackball
        /// </summary>
        /// <param name="method">The name of the method used to process and
        /// display the FFX.Trackball control.</param>
        public TrackballAttribute(string method)
        {
            // method is kept as a string, so renaming the named method does not update it.
            this.method = method;
        }
    }
    
    /// <summary>
    /// Adds a button on the right side of the FFX.Trackball header to be able to
    /// reset the value.
    /// </summary>
    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
    }
}

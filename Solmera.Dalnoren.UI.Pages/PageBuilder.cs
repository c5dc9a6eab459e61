namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Base class of the builders that put a page (or another product such as a report creator)
    /// together step by step.
    /// <para>A derived builder creates the <see cref="Product"/> in its constructor and registers each
    /// mandatory build step in <see cref="Parts"/> with <c>false</c>. Each fluent step method sets up the
    /// product and marks its part <c>true</c>. <see cref="Build"/> hands out the product once all parts
    /// are done.</para>
    /// </summary>
    /// <typeparam name="TProduct">The type of the product the builder puts together.</typeparam>
    public abstract class PageBuilder<TProduct>
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBuilder{TProduct}"/> class.
        /// </summary>
        protected PageBuilder()
        {
            // Starts empty; a builder that registers no parts builds without any check.
            this.Parts = new Dictionary<string, bool>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the product under construction.
        /// </summary>
        protected TProduct Product { get; set; }

        /// <summary>
        /// Gets the mandatory build steps (by name) and whether each of them has been done.
        /// </summary>
        protected Dictionary<string, bool> Parts { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Finishes the build and returns the product.
        /// </summary>
        /// <returns>The product, set up by all mandatory parts.</returns>
        /// <exception cref="InvalidOperationException">A mandatory part has not been set up.</exception>
        public virtual TProduct Build()
        {
            // Collects every step not done, so that one exception names all of them, e.g. "missing
            // parts: SetLengthVolumeUnits, SetVelocityTemperatureUnits".
            List<string> missingParts = this.Parts.Where(part => !part.Value).Select(part => part.Key).ToList();

            if (missingParts.Count > 0)
            {
                throw new InvalidOperationException(
                    $"{this.GetType().Name}: the product {typeof(TProduct).Name} cannot be built, missing parts: {string.Join(", ", missingParts)}.");
            }

            // Parts are not reset, so calling Build again returns the same product instance. If
            // the derived constructor never set Product, this is the type's default value.
            return this.Product;
        }

        #endregion
    }
}

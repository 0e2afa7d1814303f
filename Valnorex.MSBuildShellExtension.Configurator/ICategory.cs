namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Interface to cope with saving changes to the object model. Saving changes involves two layers,
    /// a category /the following methods can be found here/ and an individual domain object 
    /// <code>AbstractDomainObject</code>
    /// </summary>
    /// <seealso cref="AbstractDomainObject"/>
    interface ICategory
    {
        /// <summary>
        /// Saves changes to the category.
        /// </summary>
        void Save();
    }
}

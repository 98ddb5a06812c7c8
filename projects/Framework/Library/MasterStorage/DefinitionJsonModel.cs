/*
 * Carries one settable string with no logic or validation.
 */
namespace Library.MasterStorage
{
    public class DefinitionJsonModel
    {
        /// <summary>
        /// Stays null until assigned; nothing here checks it.
        /// </summary>
        public string fileRepositoryPath { get; set; }
    }
}

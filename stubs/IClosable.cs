/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls.
 */
namespace Atheros.Toolkit
{
    /// <summary>
    /// Something that can be asked to close.
    /// </summary>
    public interface IClosable
    {
        bool CanClose();

        void Close();
    }
}

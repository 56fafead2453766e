/*
 * Declares a delimited import class that adds nothing to ImportBase, so ReadRecord on it throws.
 */
namespace TransferEng
{
    public class ImportDelimetedFormat : ImportBase
    {
    }
}

/*
 * Snippet categories from 1 to 5, with no zero member defined.
 */
namespace JaltaLio.DataAccess
{
    public enum SnippetCategory
    {
        DataPoint = 1,
        ChiefComplaint = 2,
        NoteTemplate = 3,
        User = 4,
        Sources = 5
    }
}

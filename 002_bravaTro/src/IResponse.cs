/*
 * Marker for the records that ResultParser builds from a reply; each has a parameterless
 * constructor so the parser can create it.
 */
namespace bravaTro
{
    public interface IResponse
    {
    }

    /// <summary>
    /// A parsed reply: the typed response of GenericResult or GenericListResult, with its status.
    /// </summary>
    public interface IResult
    {
        HttpStatus httpStatus { get; set; }
    }
}

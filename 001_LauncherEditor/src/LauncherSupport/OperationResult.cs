/*
 * Carries a success flag and an optional message, which are set only at construction through two
 * factory methods.
 */
namespace LauncherSupport;

internal sealed class OperationResult
{
    public bool Succeeded { get; init; }

    public string? Message { get; init; }

    public static OperationResult CreateSuccess()
    {
        OperationResult result = new OperationResult { Succeeded = true };
        return result;
    }

    /// <summary>
    /// Only failures carry a message, and it may be null; CreateSuccess leaves Message null.
    /// </summary>
    public static OperationResult CreateFailure(string? message)
    {
        OperationResult result = new OperationResult { Succeeded = false, Message = message };
        return result;
    }
}

/*
 * Declares logging, sort-field and sort-direction enums; LogLevel runs from Error at 0 to Verbose
 * at 4.
 */
namespace ZendeskSDK {
    public enum LogLevel {
        Error,
        Warn,
        Info,
        Debug,
        Verbose
    }

    public enum SortBy {
        Position,
        Title,
        CreatedAt,
        UpdatedAt
    }

    public enum SortOrder {
        Ascending,
        Descending
    }
}

namespace rds
{
    /// <summary>
    /// A table entry that puts a fresh instance of itself in the result instead of itself.
    /// </summary>
    public interface IRDSObjectCreator
    {
        IRDSObject rdsCreateInstance();
    }
}

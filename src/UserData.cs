// A save file of the current user: Load reads the file through Read, Save writes it through Write.
public abstract class UserData
{
    ES2Reader mReader;

    public void Load()
    {
        mReader = ES2Reader.Create(GetFileName());
        Read(mReader);
        mReader = null;
    }

    public void Save()
    {
        ES2Writer writer = ES2Writer.Create(GetFileName());
        Write(writer);
        writer.Save();
    }

    // True if the file being read has the tag under the current user.
    protected bool TagExists(string tag)
    {
        return mReader != null && mReader.TagExists(TagWithId(tag));
    }

    // The tag as stored for the current user.
    protected string TagWithId(string tag)
    {
        return UserStatusManager.Instance.GetCurrentUserId() + "_" + tag;
    }

    public abstract void Read(ES2Reader reader);

    public abstract void Write(ES2Writer writer);

    protected abstract string GetFileName();
}

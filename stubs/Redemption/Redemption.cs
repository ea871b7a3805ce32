// Stand-in for the Redemption COM library's interop types: declarations only. COM objects can't
// be created under Mono, so nothing here is implemented; rdoDefaultFolders keeps Outlook's numbers.
namespace Redemption
{
    public enum rdoDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderNotes = 12,
        olFolderTasks = 13,
        olFolderDrafts = 16,
    }

    public enum rdoSaveAsType
    {
        olRFC822 = 1024,
    }

    public interface RDOSession
    {
        RDOStores Stores { get; }
        void Logon(object ProfileName, object Password, object ShowDialog, object NewSession, object ParentWindowHandle, object NoMAPIInit);
        void Logoff();
        RDOFolder GetFolderFromPath(string Path);
    }

    public interface RDOStores
    {
        RDOPstStore AddPSTStore(object Path, object Format, object DisplayName);
    }

    /// <summary>
    /// Empty in this stub, whereas Redemption's RDOPstStore exposes the store's members; code here
    /// can only hold it.
    /// </summary>
    public interface RDOPstStore
    {
    }

    public interface RDOFolder
    {
        RDOFolders Folders { get; }
        RDOItems Items { get; }
    }

    public interface RDOFolders
    {
        RDOFolder Add(string Name, object Type = null);
        RDOFolder Item(object Index);
    }

    public interface RDOItems
    {
        RDOMail Add(object Type = null);
    }

    public interface RDOMail
    {
        void Import(string Path, object Type);
        void Save();
    }
}

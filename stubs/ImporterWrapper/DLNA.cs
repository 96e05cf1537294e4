// Stand-in for the maker's ImporterWrapper assembly: the DLNA media-server client. See README, "Stubs".
namespace ImporterWrapper
{
    public enum folderType { Video, Photo }

    public enum serverStatus { SERVER_STATUS_CLOSED, SERVER_STATUS_DISCONNECT, SERVER_STATUS_PROTECTED }

    public interface IDLNACallbackRef { }

    public class CDLNAImporterWrapper { }
}

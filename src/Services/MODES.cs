/*
 * Mode numbers of the saved train-search screen, the values of the matching ProcessMode members.
 */
namespace RailApp.Services
{
    public enum MODES
    {
        FINDTRAINCHILD_History = 23,
        FINDTRAINCHILD_HISTORY_DELETE_ID = 25,
        FINDTRAINCHILD_HISTORY_DELETEALL = 29
    }
}

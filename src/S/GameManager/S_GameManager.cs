using NorvelixLibrary;

namespace S.GameManager
{
    /// <summary>
    /// The game manager's scene states: title (build index 0), stage (1) and store (2).
    /// </summary>
    public class S_GameManager_Title : State
    {
    }

    public class S_GameManager_Stage : State
    {
    }

    public class S_GameManager_Store : State
    {
    }
}

/// <summary>
/// Top-level state machine holding the GameLogic and LobbyLogic that GameState subclasses read.
/// Instance lazily builds a separate machine whose Game and Lobby stay null until assigned.
/// </summary>
public class GameStateMachine : StateMachine
{
    static GameStateMachine instance;
    GameStateMachine()
    {
    }
    public GameStateMachine( GameLogic game ) : base()
    {
        Game = game;
    }

    public static GameStateMachine Instance
    {
        get
        {
            if( instance == null )
            {
                instance = new GameStateMachine();
            }
            return instance;
        }
    }

    public GameLogic Game
    {
        get;
        set;
    }

    public ScreenStateMachine CurrentStateMachine
    {
        get { return Game.CurrentScreenStateMachine; }
    }

    public LobbyLogic Lobby
    {
        get;
        set;
    }
}

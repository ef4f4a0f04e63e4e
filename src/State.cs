/// <summary>
/// One screen of the game as four delegates, which Game calls from its Update, LateUpdate and
/// ChangeState, plus whether quitting in it saves.
/// </summary>
public class State
{
    public delegate void StateDelegate();

	/// <summary>
	/// Indexes into Game's state array, as used by ChangeState and InState.
	/// </summary>
	public const int Loader		= 0;
    public const int Title      = 1;
    public const int Game       = 2;
    public const int Equip      = 3;
    public const int Select     = 4;
    public const int GameOver   = 5;
    public const int GameWon    = 6;
    public const int Options    = 7;

    public StateDelegate Update;
    public StateDelegate LateUpdate;
    public StateDelegate OnEnter;
    public StateDelegate OnExit;
    public bool shouldSave;

    public State(StateDelegate Update, StateDelegate LateUpdate, StateDelegate OnEnter, StateDelegate OnExit, bool shouldSave)
    {
        this.Update     = Update;
        this.LateUpdate = LateUpdate;
        this.OnEnter    = OnEnter;
        this.OnExit     = OnExit;
        this.shouldSave = shouldSave;
    }
}

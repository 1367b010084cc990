/*
 * Shared enums for gamepad buttons, character poses, screen states, menu sounds and button-label
 * images.
 */
namespace HeadBanger
{
    public enum ChannelButton
    {
        A,
        B,
        X,
        Y,
        None
    }
    public enum CharacterState
    {
        Idle,
        Win,
        Lose,
        HeadDown,
        HeadBack,
        HeadLeft,
        HeadRight
    }
    /// <summary>
    /// Menu screens assign these to HeadBangerGame.NewGameState to pick the next screen.
    /// </summary>
    public enum GameState
    {
        Quabelor,
        Title,
        Options,
        Credits,
        MusicSelect,
        Game,
        Stats,
        Exit
    }
    public enum GamePadButtonMap
    {
        A,
        B,
        X,
        Y,
        Up,
        Down,
        Left,
        Right,
        LB,
        RB,
        LS,
        RS,
        Back,
        Start
    }
    public enum SoundEffect
    {
        MenuUpDown,
        MenuEnter,
        MenuBack
    }
    /// <summary>
    /// ButtonLabel loads the image named by the member's ToString, so each name must match a file
    /// under Content/Images/Gamepad.
    /// </summary>
    public enum ButtonType
    {
        Button_A,
        Button_B,
        Button_X,
        Button_Y,
        Button_Start,
        Button_Back,
        DPad_Up,
        DPad_Down,
        DPad_Left,
        DPad_Right,
        DPad_UpDown,
        DPad_LeftRight
    }
}

/// <summary>
/// What the UI is blocked by. Off means no dialog is open; Blocked blocks input without the modal
/// background; Dialog, UI and Machine show the background behind that layer.
/// </summary>
public enum ModalMode
{
    Off,
    Blocked,
    Dialog,
    UI,
    Machine
}

/// <summary>
/// ControllerCenter calls Enable and Disable on each controller from its own OnEnable and
/// OnDisable.
/// </summary>
public abstract class IController
{
    public abstract void Enable();
    public abstract void Disable();
}

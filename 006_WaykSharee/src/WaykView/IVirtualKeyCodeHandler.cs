namespace WaykView
{
    public interface IVirtualKeyCodeHandler
    {
        bool HandleVirtualKeyCodeDown(uint virtualKeyCode);

        bool HandleVirtualKeyCodeUp(uint virtualKeyCode);
    }
}

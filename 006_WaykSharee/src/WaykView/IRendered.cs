namespace WaykView
{
    public interface IRendered
    {
        void InitializeRender(int width, int height);
    }
}

using System;
using System.Drawing;

namespace WaykView
{
    public interface IRenderer
    {
        int Width { get; set; }

        int Height { get; set; }

        IntPtr Buffer { get; }

        int Stride { get; }

        void InitializeRender();

        void Update(Rectangle rectangle);
    }
}

/*
 * Wraps a native sharee handle and its surface manager in managed classes. NowSharee creates its
 * settings object first and passes that object's native pointer into the native sharee
 * constructor. Connect reads the target from those settings and pumps the sharee's event handles
 * until it reaches a terminal state or fails. Most other members pass the stored pointer to one
 * native function. NowSurfaceManager is built from a sharee pointer and reads surface definitions
 * by index.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Tie.Wayk;
using static WaykSharee.WaykSharee;

namespace WaykSharee
{
    class NowSharee : NowObject
    {
        /// <summary>
        /// Owned settings object; its native pointer also feeds the native getters for target
        /// username and password.
        /// </summary>
        public NowSettings NowShareeSettings { get; private set; }

        /// <summary>
        /// The base gets a null pointer because the native sharee can only be created once the
        /// settings exist.
        /// </summary>
        public NowSharee() : base(IntPtr.Zero)
        {
            NowShareeSettings = new NowSettings();
            NowPointer = NativeNowSharee.New(NowShareeSettings.NowPointer);
        }

        public bool Connect()
        {
            var host = NowShareeSettings.GetTargetHostName();
            var port = NowShareeSettings.GetTargetPort();
            var res = -1;

            // A negative result from the native id parse rejects the target before any connection
            // is attempted.
            if (NativeNowProto.ParseId(host) < 0)
                return false;

            var url = NativeNowSharee.NowTransport_IsAddress(host, 0) ? $"{host}:{port}" : host;

            var evt = NativeNowTie.CreateEvent(IntPtr.Zero, true, false, IntPtr.Zero);
            res = NativeNowSharee.ConnectUrl(NowPointer, url, 10000, evt);

            // Slot 0 always holds the connect event, and the native call fills the slots after it.
            var handles = new IntPtr[64];

            // The loop continues only while the connect result and each later check are positive.
            while (res > 0)
            {
                uint index;
                uint count = 0;

                handles[count++] = evt;
                // The whole array is copied to unmanaged memory so the native call can write
                // handles one pointer-size past slot 0. It is copied back and freed on each pass.
                int len = Marshal.SizeOf(typeof(IntPtr)) * handles.Length;
                IntPtr lpHandle = Marshal.AllocHGlobal(len);


                IntPtr ptr = lpHandle + Marshal.SizeOf<IntPtr>(evt);
                Marshal.Copy(handles, 0, lpHandle, handles.Length);

                // count becomes 1 plus the number of handles the native side added.
                count += NativeNowSharee.GetEventHandles(NowPointer, ptr);

                Marshal.Copy(lpHandle, handles, 0, handles.Length);
                Marshal.FreeHGlobal(lpHandle);

                // Waits on all collected handles and returns the index of the one that was
                // signalled.
                index = NativeNowTie.WaitForMultipleObjects(count, handles, false, 0xFFFFFFFF); 

                if (index == 0xFFFFFFFF)
                {
                    // This index ends Connect with false.
                    res = -1;
                    break;
                }
                else if (index == 0)
                {
                    // Index 0 is the connect event in slot 0, so Connect returns false.
                    res = 0;
                    break;
                }
                
                
                // Any other signalled handle is processed natively, and a zero or negative result
                // stops the loop.
                res = NativeNowSharee.CheckEventHandles(NowPointer);
                if (res <= 0)
                    break;

                // State 7 ends with true and state 8 with false. Any other state goes back to
                // waiting.
                if (NativeNowSharee.GetState(NowPointer) == 7)
                {
                    res = 1;
                    break;
                }
                else if (NativeNowSharee.GetState(NowPointer) == 8)
                {
                    res = 0;
                    break;
                }
            }

            return res > 0;
        }

        public void Free()
        {
            // Zeroing the pointer makes a second Free call do nothing.
            if (NowPointer != IntPtr.Zero)
            {
                NativeNowSharee.Free(NowPointer);
                NowPointer = IntPtr.Zero;
            }
        }

        public int GetSurfaceHeight()
        {
            return NativeNowSharee.GetSurfaceHeight(NowPointer);
        }

        public int GetSurfaceWidth()
        {
            return NativeNowSharee.GetSurfaceWidth(NowPointer);
        }

        public string GetTargetPassword()
        {
            return NativeNowSettings.GetTargetPassword(NowShareeSettings.NowPointer); 
        }

        public string GetTargetUsername()
        {
            return NativeNowSettings.GetTargetUsername(NowShareeSettings.NowPointer);
        }

        public void RegisterCallback(string name, Delegate function)
        {
           // The sharee pointer is passed as both the first and the last argument.
           var res = NativeNowSharee.RegisterCallback(NowPointer, name, function, NowPointer);
        }

        /// <summary>
        /// Uses the given pointer, not the stored one, as GetStatus and Close also do.
        /// </summary>
        public int SendAssociateRequest(IntPtr sharee, ushort flags, uint sessionId)
        {
            return NativeNowSharee.SendAssociateRequest(sharee, flags, sessionId);
        }

        public int SendKeyboardEvent(byte flag, ushort code)
        {
            return NativeNowSharee.SendKeyboardEvent(NowPointer, flag, code);
        }

        public int SendUnicodeEvent(byte flag, byte[] code)
        {
            return NativeNowSharee.SendUnicodeEvent(NowPointer, flag, code);
        }

        public int SendMouseEvent(byte flag, int x, int y)
        {
            return NativeNowSharee.SendMouseEvent(NowPointer, flag, x, y);
        }

        public int SendMouseScrollEvent(byte flag, int x, int y)
        {
            return NativeNowSharee.SendMouseScrollEvent(NowPointer, flag, x, y);
        }

        public int SendToggleEvent(byte flag, ushort keys)
        {
            return NativeNowSharee.SendToggleEvent(NowPointer, flag, keys);
        }

        public int GetStatus(IntPtr sharee)
        {
            return NativeNowSharee.GetStatus(sharee);
        }

        public bool Start()
        {
            return NativeNowSharee.Start(NowPointer);
        }

        public void Close(IntPtr sharee, int status)
        {
            NativeNowSharee.Close(sharee, status);
            // After closing the given sharee, Close also calls NowApp_Release.
            NativeNowSharee.NowApp_Release();
        }
    }


    class NowSurfaceManager : NowObject
    {
        /// <summary>
        /// The base pointer is the manager that the native side returns for the given sharee
        /// pointer.
        /// </summary>
        public NowSurfaceManager(IntPtr sharee) : base(NativeNowSurfaceManager.GetSurfaceManager(sharee))
        {
        }

        public int GetSurfaceCount()
        {
            return NativeNowSurfaceManager.GetSurfaceCount(NowPointer);
        }

        public List<NowSurfaceDefStruct> GetSurfaces()
        {
            var surfaceArray = new List<NowSurfaceDefStruct>();
            var i = 0;
            // The count is re-read on each pass, and i is cast to ushort for GetSurface.
            while (i < GetSurfaceCount())
            {
                // Each native surface pointer is marshalled into a managed NowSurfaceDefStruct, so
                // the list holds copies.
                surfaceArray.Add((NowSurfaceDefStruct)Marshal.PtrToStructure(
                    NativeNowSurfaceManager.GetSurface(NowPointer, (ushort)i),
                    typeof(NowSurfaceDefStruct)));
                i++;
            }

            return surfaceArray;
        }

        public ushort GetSurfaceId()
        {
            return NativeNowSurfaceManager.GetSurfaceId(NowPointer);
        }

        public IntPtr GetSurface(ushort id)
        {
            return NativeNowSurfaceManager.GetSurface(NowPointer, id);
        }

        public int SetSurface(ushort index)
        {
            return NativeNowSurfaceManager.SetSurface(NowPointer, index);
        }
    }

}

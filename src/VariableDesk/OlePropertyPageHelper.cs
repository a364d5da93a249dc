/*
 * Collects COM objects that expose property pages and shows all their pages together in one
 * standard OLE property frame. Add asks each object for its page class IDs through
 * ISpecifyPropertyPages and keeps the object, plus each page ID not yet seen. Show passes both
 * lists to OleCreatePropertyFrame, so Add must be called before Show. Dispose empties the lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VariableDesk
{
    public class OlePropertyPageHelper : IDisposable
    {
        //---------------------------------------------------------------------

        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int OleCreatePropertyFrame(
            [In]    IntPtr hwndOwner,
            [In]    int x,
            [In]    int y,
            [In, MarshalAs(UnmanagedType.LPWStr)]   string lpszCaption,
            [In]    int objects,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown)]   object[] unknowns,
            [In]    int pages,
            [In]    Guid[] pageClsId,
            [In]    int lcid,
            [In]    int reserved,
            [In]    IntPtr reservedPtr
        );

        //---------------------------------------------------------------------

        [StructLayout(LayoutKind.Sequential)]
        public struct Cauuid
        {
            public int ElemCount;
            public IntPtr Elems;
            
            /// <summary>
            /// Reads ElemCount GUIDs from unmanaged memory. Element i starts at Elems plus 16 times
            /// i, the size of a Guid, so i = 2 is read at byte offset 32.
            /// </summary>
            public Guid[] ToGuidArray()
            {
                Guid[] guids = new Guid[ElemCount];
                for (int i = 0; i < ElemCount; i++)
                {
                    IntPtr guidPtr = new IntPtr(Elems.ToInt64() + Marshal.SizeOf(typeof(Guid)) * i);
                    guids[i] = (Guid)Marshal.PtrToStructure(guidPtr, typeof(Guid));
                }

                return guids;
            }
        }

        /// <summary>
        /// ComImport with this interface ID lets an `as` cast on a COM object run QueryInterface
        /// for ISpecifyPropertyPages.
        /// </summary>
        [ComImport, Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"), System.Security.SuppressUnmanagedCodeSecurity]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ISpecifyPropertyPages
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of turning failures into
            /// exceptions.
            /// </summary>
            [PreserveSig]
            int GetPages(out Cauuid pages);
        }

        //---------------------------------------------------------------------

        #region IDisposable Members

        public void Dispose()
        {
            // Only the lists are cleared, so Add can be used again afterwards.
            propertyObjects.Clear();
            propertyPageObjects.Clear();
        }

        #endregion

        /// <summary>
        /// The frame receives these lists in this order as its object array and its page CLSID
        /// array.
        /// </summary>
        private List<object> propertyObjects = new List<object>();
        private List<Guid> propertyPageObjects = new List<Guid>();

        /// <summary>
        /// Add a property object
        /// </summary>
        /// <param name="propertyObject"></param>
        public void Add(object propertyObject)
        {
            // Objects without ISpecifyPropertyPages make the cast return null and are skipped.
            ISpecifyPropertyPages sp = propertyObject as ISpecifyPropertyPages;
            if(sp != null)
            { 
                Cauuid cauuid;
                sp.GetPages(out cauuid);
                // An object that reports zero pages is not kept, so the frame gets no object
                // without pages.
                if(cauuid.ElemCount > 0)
                {
                    propertyObjects.Add(propertyObject);
                    foreach (Guid guid in cauuid.ToGuidArray())
                    {
                        // A page shared by several objects is listed once, so the frame shows it
                        // as one tab for all of them.
                        if (propertyPageObjects.Contains(guid) == false)
                        {
                            propertyPageObjects.Add(guid);
                        }
                    }
                }
                // The caller owns the GUID array that GetPages allocates with CoTaskMem. It is
                // freed here once the GUIDs have been copied into managed memory.
                Marshal.FreeCoTaskMem(cauuid.Elems);
            }
        }

        /// <summary>
        /// Shows all the property page registered properties.
        /// </summary>
        /// <param name="owner">The window handle of the owning window.</param>
        public void Show(IntPtr owner)
        {
            // The frame is placed at 0,0 with no caption and locale 0, and it edits all collected
            // objects at once.
            OleCreatePropertyFrame(owner, 0, 0, null, propertyObjects.Count, propertyObjects.ToArray(),
                propertyPageObjects.Count, propertyPageObjects.ToArray(),
                0,0, IntPtr.Zero);
        }
    }
}

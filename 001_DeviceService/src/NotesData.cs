/*
 * Keeps a list of Note objects filled from a native block, with membership and difference tests
 * built on Note's op_Equality. Parse replaces the list from the block, while Contains and
 * op_Subtraction compare Note values rather than references.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DeviceService
{
    public class NotesData
    {
        public System.Collections.Generic.List<Note> notes;

        public NotesData()
        {
            this.notes = new System.Collections.Generic.List<Note>();
        }

        public void Clear()
        {
            this.notes.Clear();
        }
        /// <summary>
        /// Returns a new set holding this set's notes that param does not contain, in their
        /// original order and keeping duplicates. An empty set returns early without reading param,
        /// and each note scans param in full.
        /// </summary>
        public NotesData op_Subtraction(NotesData param)
        {
            if (this.notes.Count == 0)
            {
                return new NotesData();
            }
            NotesData result = new NotesData();
            System.Collections.Generic.List<Note>.Enumerator enumerator = this.notes.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    Note current = enumerator.Current;
                    bool flag = !param.Contains(current);
                    if (flag)
                    {
                        result.notes.Add(current);
                    }
                }
                while (enumerator.MoveNext());
            }
            return result;
        }
        public void Add(Note param)
        {
            this.notes.Add(param);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Note param)
        {
            System.Collections.Generic.List<Note>.Enumerator enumerator = this.notes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Note current = enumerator.Current;
                if (param.op_Equality(current))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A null block gives false and leaves the list untouched; otherwise the list is cleared
        /// and rebuilt. The block holds a count at offset 0 and a 32-bit pointer to the note array
        /// at offset 4.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Parse(Notes* param)
        {
            bool flag = param == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                this.notes.Clear();
                int num = 0;
                while (num < *(int*)param)
                {
                    // Notes are 24 bytes apart, so the third note (num 2) is read at the array
                    // pointer plus 48.
                    this.notes.Add(new Note((ZpNote*)(*(int*)((byte*)param + 4) + num * 24)));
                    num++;
                }
                result = true;
            }
            return result;
        }
    }
}

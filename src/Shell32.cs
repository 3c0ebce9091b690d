/*
 * Wraps the Shell automation COM object without an interop assembly. Every call goes through
 * Invoke, which uses reflection's InvokeMember on the object's runtime type. Folder and FolderItem
 * only hold the raw COM objects, so items from Items can be passed back to CopyHere, which unwraps
 * them.
 */
namespace Shell32
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;

    // The Windows Shell's automation object (ProgID Shell.Application), bound late: only the members ExpandCabFile calls.
    public class Shell
    {
        /// <summary>
        /// This is created once per Shell. If the ProgID is not registered, GetTypeFromProgID
        /// returns null and this initializer throws.
        /// </summary>
        private readonly object shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));

        public Folder NameSpace(object dir)
        {
            object folder = Invoke(shell, "NameSpace", dir);
            return folder == null ? null : new Folder(folder);
        }

        internal static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
        }
    }

    public class Folder
    {
        private readonly object folder;

        internal Folder(object folder)
        {
            this.folder = folder;
        }

        public IEnumerable<FolderItem> Items()
        {
            // This is lazy: the COM Items call runs on first enumeration, not when Items() is
            // called.
            foreach (object item in (IEnumerable)Shell.Invoke(folder, "Items"))
                yield return new FolderItem(item);
        }

        public void CopyHere(object item, object options)
        {
            FolderItem folderItem = item as FolderItem;
            Shell.Invoke(folder, "CopyHere", folderItem != null ? folderItem.Item : item, options);
        }
    }

    public class FolderItem
    {
        internal readonly object Item;

        internal FolderItem(object item)
        {
            Item = item;
        }
    }
}

/*
 * An observable collection that carries a display name and is filled from the given items when it
 * is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SynoNo.Data.Dto
{
    public class Group<T> : ObservableCollection<T>
    {
        public string Name { get; set; }

        public Group(string name, IEnumerable<T> items)
        {
            Name = name;
            foreach (T item in items)
                Items.Add(item);
        }
    }
}

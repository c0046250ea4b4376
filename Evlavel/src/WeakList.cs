/*
 * Tracks objects through weak references, so the list does not keep them alive. Every access to
 * the list runs under a lock on the list itself. Enumerating members copy the list to an array
 * under that lock and then work outside it. They re-take the lock only to drop each reference they
 * find dead, so collected entries are pruned lazily when Remove, RemoveAll, Count or an
 * enumeration meets them.
 */
namespace Evlavel
{
    public class WeakList<T> where T : class
    {
        private readonly System.Collections.Generic.List<System.WeakReference<T>> items = new System.Collections.Generic.List<System.WeakReference<T>>();

        public void Add(T item)
        {
            lock (items)
            {
                items.Add(new System.WeakReference<T>(item));
            }
        }

        /// <summary>
        /// Drops every entry whose target is this exact object, compared by reference, along with
        /// any dead entry. For example, [A, dead, B, A] becomes [B] after Remove(A).
        /// </summary>
        public void Remove(T item)
        {
            lock (items)
            {
                items.RemoveAll(c => !c.TryGetTarget(out var target) || target == item);
            }
        }

        /// <summary>
        /// The predicate sees only live targets, because the dead check short-circuits first; dead
        /// entries go regardless of the predicate.
        /// </summary>
        public void RemoveAll(System.Predicate<T> test)
        {
            lock (items)
            {
                items.RemoveAll(c => !c.TryGetTarget(out var target) || test(target));
            }
        }

        public void Clear()
        {
            lock (items)
            {
                items.Clear();
            }
        }

        /// <summary>
        /// Prunes dead entries before counting, so the result counts only targets alive at that
        /// moment; any of them may be collected right after.
        /// </summary>
        public int Count
        {
            get
            {
                lock (items)
                {
                    items.RemoveAll(i => !i.TryGetTarget(out var d));
                    return items.Count;
                }
            }
        }

        /// <summary>
        /// Iterates a snapshot so the action runs without the lock held and may add to or remove
        /// from this list; entries added during the loop are not visited.
        /// </summary>
        public void ForEachItem(System.Action<T> action)
        {
            System.WeakReference<T>[] a;
            lock (items)
            {
                a = items.ToArray();
            }
            foreach (var c in a)
            {
                if (c.TryGetTarget(out var target))
                    action(target);
                else
                {
                    lock (items)
                    {
                        items.Remove(c);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first live target in insertion order that meets the condition, or null. Dead
        /// entries before the match are pruned; entries after it are not examined.
        /// </summary>
        public T FirstOrDefault(System.Func<T, bool> condition)
        {
            System.WeakReference<T>[] a;
            lock (items)
            {
                a = items.ToArray();
            }
            foreach (var c in a)
            {
                if (c.TryGetTarget(out var target))
                {
                    if (condition(target))
                        return target;
                }
                else
                {
                    lock (items)
                    {
                        items.Remove(c);
                    }
                }
            }
            return default;
        }

        /// <summary>
        /// Runs lazily: the snapshot is taken when enumeration starts, not when the property is
        /// read, and the lock is not held while the caller handles each yielded item.
        /// </summary>
        public System.Collections.Generic.IEnumerable<T> AllItems
        {
            get
            {
                System.WeakReference<T>[] a;
                lock(items)
                {
                    a = items.ToArray();
                }
                foreach (var c in a)
                {
                    if (c.TryGetTarget(out var target))
                        yield return target;
                    else
                    {
                        lock (items)
                        {
                            items.Remove(c);
                        }
                    }
                }
            }
        }
    }
}

using System;

namespace BRINEMEX.IO.Tools
{
    /// <summary>
    /// Provides handling for saving things (from ExecutoinContext)
    /// </summary>
    public class Bookmark : IDisposable
    {
        /// <summary>
        /// onInit runs straight away in the constructor, so the change happens when the bookmark is
        /// created and is undone on Dispose.
        /// </summary>
        protected Bookmark(Action onInit, Action onDispose)
        {
            onInit?.Invoke();

            this.OnDispose = onDispose;
        }

        public Action OnDispose { get; }

        /// <summary>
        /// will undo all things back after it is done after DI
        /// </summary>
        /// <param name="onDispose"></param>
        /// <returns></returns>
        public static Bookmark Set(Action onDispose) => new Bookmark(null, onDispose);

        public static Bookmark Set(Action onInit, Action onDispose) => new Bookmark(onInit, onDispose);

        /// <summary>
        /// Disposing twice runs the undo action twice.
        /// </summary>
        public void Dispose() => this.OnDispose?.Invoke();
    }

    public class Bookmark<T> : IDisposable
    {
        /// <summary>
        /// onInit is required here. Its result is kept and handed back to onDispose, for example to
        /// restore a value that was saved earlier.
        /// </summary>
        protected Bookmark(Func<T> onInit, Action<T> onDispose)
        {
            this.SavedState = onInit();
            this.OnDispose = onDispose;
        }

        public static Bookmark<T> Set(Func<T> onInit, Action<T> onDispose) => new Bookmark<T>(onInit, onDispose);

        public T SavedState { get; }

        public Action<T> OnDispose { get; }

        public void Dispose() => this.OnDispose?.Invoke(this.SavedState);
    }
}

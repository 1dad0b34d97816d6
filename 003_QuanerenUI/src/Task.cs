namespace Quaneren.UI {
  using System.Windows;
  
  public abstract class Task : System.IDisposable {
    /// <summary>
    /// Releases unmanaged resources and performs other cleanup operations before the <see cref="Task"/> is reclaimed by
    /// garbage collection.
    /// </summary>
    ~Task() { this.Dispose(false); }
    
    /// <summary>
    /// Every task reports itself valid unless overridden.
    /// </summary>
    public virtual bool IsValid { get { return true; } }
    
    /// <summary>
    /// Described the task. This could be used, for example, by the UI to let the user know what type of action they are
    /// undoing.
    /// </summary>
    public abstract string Description { get; }
    
    /// <summary>
    /// Merges a following task into this one. Returns the merged task, or null if the tasks cannot be merged.
    /// </summary>
    public Task Merge(Task newTask) { return this.MergeCore(newTask); }
    /// <summary>
    /// Allows the user to perform undo/redo actions upon the global data if this <see cref="Task"/> object is tracked
    /// in a task collection.
    /// </summary>
    public abstract void Undo();
    /// <summary>
    /// Allows the user to perform undo/redo actions upon the global data if this <see cref="Task"/> object is tracked
    /// in a task collection.
    /// </summary>
    public abstract void Redo();
    
    /// <summary>
    /// Returning null means tasks never merge unless a subclass overrides this.
    /// </summary>
    protected virtual Task MergeCore(Task newTask) { return null; }
    
    /// <summary>
    /// Receives true from Dispose() and false from the finalizer; only touch other managed objects
    /// when true.
    /// </summary>
    protected virtual void Dispose(bool disposing) { }
    
    #region IDisposable Members
    /// <summary>
    /// Releases unmanaged and managed resources.
    /// </summary>
    public void Dispose() {
      this.Dispose(true);
      // Suppressing finalization here keeps the finalizer from calling Dispose(false) again on a
      // task that is already cleaned up.
      System.GC.SuppressFinalize(this);
    }
    #endregion
  }
}

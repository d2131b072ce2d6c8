namespace BRINEMEX.Infrastructure.Interfaces {
    /// <summary>
    /// A helper that only relays change notifications to the view it stands for.
    /// </summary>
    public interface INotifyHelper : IBaseHelper {
    }
}

namespace UpdateDispatching
{
    /// <summary>
    /// Called every physics step while registered with the UpdateDispatcher.
    /// </summary>
    public interface IFixedUpdateHandler
    {
        void OnFixedUpdate();
    }
}

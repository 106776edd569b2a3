namespace UpdateDispatching
{
    /// <summary>
    /// Registers its owner with the UpdateDispatcher, whose list tells whether it already is.
    /// </summary>
    public struct UpdateContract
    {
        public bool TryRegisterFixedUpdate(IFixedUpdateHandler inHandler)
        {
            var handlers = UpdateDispatcher.Instance.m_FixedUpdateHandlers;
            if (handlers.Contains(inHandler))
            {
                return false;
            }
            handlers.Add(inHandler);
            return true;
        }

        public bool TryDeregisterFixedUpdate(IFixedUpdateHandler inHandler)
        {
            return UpdateDispatcher.Instance.m_FixedUpdateHandlers.Remove(inHandler);
        }
    }
}

using UnityEngine;
using System.Collections.Generic;

namespace UpdateDispatching
{
    /// <summary>
    /// Hands FixedUpdate on to the registered handlers. It makes itself, so a scene needs no set-up.
    /// </summary>
    public class UpdateDispatcher : MonoBehaviour
    {
        private static UpdateDispatcher s_Instance;

        internal List<IFixedUpdateHandler> m_FixedUpdateHandlers = new List<IFixedUpdateHandler>();

        public static UpdateDispatcher Instance
        {
            get
            {
                if (!s_Instance)
                {
                    s_Instance = new GameObject().AddComponent<UpdateDispatcher>();
                }
                return s_Instance;
            }
        }

        private void FixedUpdate()
        {
            for (int i = 0, icount = m_FixedUpdateHandlers.Count; i < icount; i++)
            {
                m_FixedUpdateHandlers[i].OnFixedUpdate();
            }
        }
    }
}

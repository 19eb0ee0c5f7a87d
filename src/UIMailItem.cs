using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UIExtension
{
    /// <summary>
    /// One row of the friend mail list: who sent the request and its message.
    /// </summary>
    public class UIMailItem : MonoBehaviour
    {
        public Text nameText;
        public Text messageText;

        public void UpdateInformation(object requestObject)
        {
            Dictionary<string, object> request = requestObject as Dictionary<string, object>;
            Dictionary<string, object> from = request["from"] as Dictionary<string, object>;
            nameText.text = from["name"] as string;
            object message;
            messageText.text = request.TryGetValue("message", out message) ? message as string : string.Empty;
        }
    }
}

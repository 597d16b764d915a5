// Stand-in for Facebook.Unity.Example.MenuBase (the Facebook SDK's example menu base): a component whose
// row (GetGui) is drawn every frame. No immediate-mode GUI runs here, so a host or test presses a row's
// button with Press(label) and fills a labelled text field with Enter(label, text); both take effect the
// next time the row is drawn. HandleResult keeps the last answer in LastResponse.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        [System.NonSerialized] private readonly HashSet<string> _pressed = new HashSet<string>();
        [System.NonSerialized] private readonly Dictionary<string, string> _entered = new Dictionary<string, string>();

        public string LastResponse { get; private set; }

        protected abstract void GetGui();

        private void Update()
        {
            GetGui();
        }

        // Host-facing: clicks the button so labelled.
        public void Press(string label)
        {
            _pressed.Add(label);
        }

        // Host-facing: types text into the field so labelled.
        public void Enter(string label, string text)
        {
            _entered[label] = text;
        }

        protected bool Button(string label)
        {
            return _pressed.Remove(label);
        }

        protected void LabelAndTextField(string label, ref string text)
        {
            string typed;
            if (_entered.TryGetValue(label, out typed))
            {
                text = typed;
                _entered.Remove(label);
            }
        }

        protected void HandleResult(IResult result)
        {
            if (result == null) LastResponse = "Null Response";
            else if (!string.IsNullOrEmpty(result.Error)) LastResponse = "Error Response:\n" + result.Error;
            else if (result.Cancelled) LastResponse = "Cancelled Response:\n" + result.RawResult;
            else LastResponse = "Success Response:\n" + result.RawResult;
            Debug.Log(LastResponse);
        }
    }
}

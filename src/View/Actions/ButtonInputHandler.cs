/*
 * Invokes UnityEvents when any named Input virtual button is held, pressed or released. Start
 * disables the component when no name is usable or all three events are null, which stops Update
 * from running. Update tests each event on its own and fires it at most once per frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace View.Actions
{
    [AddComponentMenu("Kingdom/View/Actions/Button Input Handler")]
    public class ButtonInputHandler : MonoBehaviour
    {
        [Tooltip("Virtual button names to handle. See Input module for details.")]
        [InspectorHelpers.ReorderableList]
        public string[] buttonNames;
        public UnityEvent onButtonHeld;
        public UnityEvent	onButtonDown;
        public UnityEvent	onButtonUp;
		
        // Use this for initialization
        void Start()
		{
			if (!IsButtonListValid() || (onButtonHeld == null && onButtonDown == null && onButtonUp == null)) 
			{
                enabled = false;
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
            // Empty names are skipped below, so a list that mixes empty and real names still
            // works.
            if (buttonNames != null && buttonNames.Length > 0)
			{
				if (onButtonHeld != null) 
				{
                    foreach (string buttonName in buttonNames)
					{
						if(!string.IsNullOrEmpty(buttonName) && Input.GetButton(buttonName)) 
						{
							// The break keeps the event to one call per frame even when several
							// listed buttons match.
							onButtonHeld.Invoke();
                            break;
						}
					}
				}
                if (onButtonDown != null)
                {
                    foreach (string buttonName in buttonNames)
                    {
                        if (!string.IsNullOrEmpty(buttonName) && Input.GetButtonDown(buttonName))
                        {
                            onButtonDown.Invoke();
                            break;
                        }
                    }
                }
                if (onButtonUp != null)
                {
                    foreach (string buttonName in buttonNames)
                    {
                        if (!string.IsNullOrEmpty(buttonName) && Input.GetButtonUp(buttonName))
                        {
                            onButtonUp.Invoke();
                            break;
                        }
                    }
                }
            }
        }

        bool IsButtonListValid()
        {
			// True when at least one name is neither null nor empty; for example, {"", null} gives
			// false and {"", "Jump"} gives true.
			return buttonNames != null && buttonNames.Length > 0 && System.Array.Exists(buttonNames, (i) => i != null && i != string.Empty);
        }
    }
}

// Stand-in for Michsky Dark UI (with this game's additions): a modal window; shows and hides itself and calls the actions set for each.
using System;
using TMPro;
using UnityEngine;

namespace Michsky.UI.Dark
{
    public class ModalWindowManager : MonoBehaviour
    {
        public TextMeshProUGUI MessageText;
        public Action ModalWindowInAction;
        public Action ModalWindowOutAction;
        public bool isOn;

        public void ModalWindowIn()
        {
            gameObject.SetActive(true);
            isOn = true;
            ModalWindowInAction?.Invoke();
        }

        public void ModalWindowOut()
        {
            isOn = false;
            ModalWindowOutAction?.Invoke();
            gameObject.SetActive(false);
        }
    }
}

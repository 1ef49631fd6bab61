// Stand-in for Michsky Dark UI: the custom dropdown; keeps its items and the selected index, shows the selected item's name.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.Dark
{
    public class CustomDropdown : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemName = "Dropdown Item";
            public UnityEvent OnItemSelection = new UnityEvent();
        }

        public TextMeshProUGUI selectedText;
        public List<Item> dropdownItems = new List<Item>();
        public int selectedItemIndex;

        /// <summary>The index last picked; UpdateValues makes it the selected one.</summary>
        public int index;

        private void Start()
        {
            SetupDropdown();
        }

        public void CreateNewOption(string optionName)
        {
            dropdownItems.Add(new Item { itemName = optionName });
        }

        /// <summary>Shows the selected item's name.</summary>
        public void SetupDropdown()
        {
            if (dropdownItems.Count == 0)
            {
                return;
            }

            selectedItemIndex = Mathf.Clamp(selectedItemIndex, 0, dropdownItems.Count - 1);
            if (selectedText != null)
            {
                selectedText.text = dropdownItems[selectedItemIndex].itemName;
            }
        }

        /// <summary>What clicking an item does: picks it and raises its OnItemSelection.</summary>
        public void ChangeDropdownInfo(int itemIndex)
        {
            index = itemIndex;
            if (selectedText != null)
            {
                selectedText.text = dropdownItems[itemIndex].itemName;
            }
            dropdownItems[itemIndex].OnItemSelection?.Invoke();
        }

        /// <summary>Makes the picked index the selected one.</summary>
        public void UpdateValues()
        {
            selectedItemIndex = index;
            SetupDropdown();
        }
    }
}

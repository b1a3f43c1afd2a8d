/*
 * Stand-in for I2 Localization (I2.Loc). There is no language source: a term is its own text.
 * SetTerm keeps the term, sets MainTranslation to it, raises the component's LocalizeEvent (where
 * the game's OnModifyLocalization handlers are wired) and writes MainTranslation into the Text or
 * TextMeshPro on the same GameObject.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public static string MainTranslation;

        public string Term = string.Empty;
        public UnityEvent LocalizeEvent = new UnityEvent();

        public void SetTerm(string primary)
        {
            Term = primary;
            MainTranslation = primary;
            LocalizeEvent.Invoke();
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = MainTranslation;
            }
            var tmp = GetComponent<TMP_Text>();
            if (tmp != null)
            {
                tmp.text = MainTranslation;
            }
        }
    }

    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator LocalizedString(string term)
        {
            return new LocalizedString { mTerm = term };
        }

        public override string ToString()
        {
            return mTerm;
        }
    }
}

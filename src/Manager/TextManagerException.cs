using UnityEngine;
using UnityEngine.UI;
using System;

namespace MelmeRa.Manager
{
    /// <summary>
    /// Carries no message or inner exception.
    /// </summary>
    public class TextManagerException : Exception
    {
        public TextManagerException() : base()
        {
        }
    }
}

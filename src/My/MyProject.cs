using Microsoft.VisualBasic.ApplicationServices;

namespace LorriNo.My
{
    /// <summary>
    /// Équivalent de l'espace My de Visual Basic : My.Application décrit l'add-on (assembly d'entrée).
    /// </summary>
    internal static class MyProject
    {
        private static ApplicationBase _Application;

        internal static ApplicationBase Application
        {
            get { return _Application ?? (_Application = new ApplicationBase()); }
        }
    }
}

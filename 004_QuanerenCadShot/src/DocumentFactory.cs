using System;
using System.Windows;

using Quaneren.Core;
using Quaneren.UI;

namespace Quaneren.CadShot
{
    /// <summary>
    /// Makes CadShot's Document. The Document lets only programs signed with its makers' keys make
    /// it (and reads the CadShot licence, CadShotv20.psk, in the data folder); an unsigned build
    /// is refused with a SecurityException.
    /// </summary>
    internal static class DocumentFactory
    {
        public static Document Create()
        {
            return new Document(IsAuthorized, ChooseRights, ShowRegistration);
        }

        private static bool IsAuthorized()
        {
            return PskRights.Current.IsKeyAllowed(PskRights.EditOperation, PskRights.NoKey);
        }

        /// <summary>The key the rights allow for the operation; none lets the user pick another.</summary>
        private static Guid? ChooseRights(Guid operation, string message)
        {
            return PskRights.Current.GetBiggestKey(operation);
        }

        private static void ShowRegistration(string id, RegistrationDisplayMode mode)
        {
            if (mode != RegistrationDisplayMode.Valid)
                MessageBox.Show("CadShot is not registered on this computer and can only open documents.", "CadShot Registration", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}

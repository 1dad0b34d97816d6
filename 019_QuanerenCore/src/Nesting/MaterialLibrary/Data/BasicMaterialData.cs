/*
 * Holds the summary of one material: id, display name, colour, hide flag and texture strip image,
 * with the first four taken from a MaterialTemplate when built. TabDelimitedData flattens it into
 * one text line whose field order matches what Library.GetMaterialTemplate splits apart.
 */
using System;
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    [DataContract]
    public class BasicMaterialData
    {
        #region Constructors

        public BasicMaterialData( MaterialTemplate template, byte[] textureStripImageBytes )
        {
            this.MaterialId = template.MaterialId;
            this.MaterialName = template.FriendlyName;
            this.Color = template.Color;
            this.IsHide = template.IsHideMaterial;
            this.TextureStripImageBytes = textureStripImageBytes;
        }

        #endregion Constructors

        #region Public Properties

        [DataMember]
        public string MaterialId { get; private set; }

        [DataMember]
        public string MaterialName { get; private set; }

        [DataMember]
        public HSLColor Color { get; private set; }

        [DataMember]
        public bool IsHide { get; private set; }

        [DataMember]
        public byte[] TextureStripImageBytes { get; private set; }

        public string TabDelimitedData
        {
            get
            {
                // A null image becomes NamedPipeApiBase.EmptyData instead of Base64; bytes 1, 2, 3
                // would encode as AQID.
                var textureData = this.TextureStripImageBytes != null
                    ? Convert.ToBase64String( this.TextureStripImageBytes )
                    : NamedPipeApiBase.EmptyData;

                // Library.GetMaterialTemplate reads the third field with '#' prepended as a web
                // colour and parses the fourth with bool.Parse, which accepts the True or False
                // that formatting a bool writes here.
                return string.Format(
                    "{0}\t{1}\t{2}\t{3}\t{4}",
                    this.MaterialId,
                    this.MaterialName,
                    this.Color.ToRGBHexString(),
                    this.IsHide,
                    textureData
                );
            }
        }

        #endregion Public Properties

        #region Method Overrides

        public override string ToString()
        {
            // The base here is object, so the text starts with the type's full name.
            return
                base.ToString() +
                "\nMaterialId: " + this.MaterialId +
                "\nMaterialName: " + this.MaterialName +
                $"\n{nameof( this.Color )}: {this.Color}" +
                $"\n{nameof( this.IsHide )}: {this.IsHide}" +
                $"\n{nameof( this.TextureStripImageBytes )}: {this.TextureStripImageBytes?.Length ?? 0}";
        }

        #endregion Method Overrides
    }
}

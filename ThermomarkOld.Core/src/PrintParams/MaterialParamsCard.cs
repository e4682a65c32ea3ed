/*
 * Data-contract record of card material settings: heat, speed, form and number, shield thickness
 * and two prime-specific fields, serialized under snake_case names. Value equality compares all
 * eight properties, and hashing mixes the same ones, so equal instances give equal hashes. The
 * properties are settable, so an instance used as a dictionary key must not be changed while it is
 * stored. The card printer model passes heat and speed to the common option helpers and puts form,
 * number, thickness and display name into script parameters.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace ThermomarkOld.Core.PrintParams
{
    [DataContract]
    public class MaterialParamsCard : IEquatable<MaterialParamsCard>, IMaterialParams<MaterialParamsCard>
    {
        /// <summary>
        /// Every parameter is optional, so new MaterialParamsCard() yields null strings and all
        /// numbers at zero, which are exactly the values the data members below leave out when
        /// serialized.
        /// </summary>
        public MaterialParamsCard(string displayName = null, int printHeat = 0, int printSpeed = 0, int materialForm = 0, int materialNumber = 0, decimal shieldThickness = 0m, int primeMagazineNumber = 0, string primeColorCartridgeNumber = null)
        {
            DisplayName = displayName;
            PrintHeat = printHeat;
            PrintSpeed = printSpeed;
            MaterialForm = materialForm;
            MaterialNumber = materialNumber;
            ShieldThickness = shieldThickness;
            PrimeMagazineNumber = primeMagazineNumber;
            PrimeColorCartridgeNumber = primeColorCartridgeNumber;
        }

        /// <summary>
        /// EmitDefaultValue = false drops null, 0 and 0m values from serialized output, so a reader
        /// must treat a missing member as that default.
        /// </summary>
        [DataMember(Name = "display_name", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        [DataMember(Name = "print_heat", EmitDefaultValue = false)]
        public int PrintHeat { get; set; }

        [DataMember(Name = "print_speed", EmitDefaultValue = false)]
        public int PrintSpeed { get; set; }

        [DataMember(Name = "material_form", EmitDefaultValue = false)]
        public int MaterialForm { get; set; }

        [DataMember(Name = "material_number", EmitDefaultValue = false)]
        public int MaterialNumber { get; set; }

        [DataMember(Name = "shield_thickness", EmitDefaultValue = false)]
        public decimal ShieldThickness { get; set; }

        [DataMember(Name = "prime_magazine_number", EmitDefaultValue = false)]
        public int PrimeMagazineNumber { get; set; }

        [DataMember(Name = "prime_color_cartridge_number", EmitDefaultValue = false)]
        public string PrimeColorCartridgeNumber { get; set; }

        /// <summary>
        /// Multi-line dump for logs and debugging; a null string field appends as empty text.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class ThermomarkCard {\n");
            sb.Append("  DisplayName: ").Append(DisplayName).Append("\n");
            sb.Append("  PrintHeat: ").Append(PrintHeat).Append("\n");
            sb.Append("  PrintSpeed: ").Append(PrintSpeed).Append("\n");
            sb.Append("  MaterialForm: ").Append(MaterialForm).Append("\n");
            sb.Append("  MaterialNumber: ").Append(MaterialNumber).Append("\n");
            sb.Append("  ShieldThickness: ").Append(ShieldThickness).Append("\n");
            sb.Append("  PrimeMagazineNumber: ").Append(PrimeMagazineNumber).Append("\n");
            sb.Append("  PrimeColorCartridgeNumber: ").Append(PrimeColorCartridgeNumber).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        public override bool Equals(object input)
        {
            // A null or a non-card object makes the as cast yield null, which the typed overload
            // turns into false.
            return Equals(input as MaterialParamsCard);
        }

        public bool Equals(MaterialParamsCard input)
        {
            if (input == null)
                return false;

            // For strings the == test already covers both-null and equal content, and a null on
            // only one side fails both tests. For the numeric fields the two tests agree, and
            // decimal equality ignores trailing zeros, so 1.0m matches 1.00m.
            return
                (
                    DisplayName == input.DisplayName ||
                    DisplayName != null && DisplayName.Equals(input.DisplayName)
                ) &&
                (
                    PrintHeat == input.PrintHeat ||
                    PrintHeat.Equals(input.PrintHeat)
                ) &&
                (
                    PrintSpeed == input.PrintSpeed ||
                    PrintSpeed.Equals(input.PrintSpeed)
                ) &&
                (
                    MaterialForm == input.MaterialForm ||
                    MaterialForm.Equals(input.MaterialForm)
                ) &&
                (
                    MaterialNumber == input.MaterialNumber ||
                    MaterialNumber.Equals(input.MaterialNumber)
                ) &&
                (
                    ShieldThickness == input.ShieldThickness ||
                    ShieldThickness.Equals(input.ShieldThickness)
                ) &&
                (
                    PrimeMagazineNumber == input.PrimeMagazineNumber ||
                    PrimeMagazineNumber.Equals(input.PrimeMagazineNumber)
                ) &&
                (
                    PrimeColorCartridgeNumber == input.PrimeColorCartridgeNumber ||
                    PrimeColorCartridgeNumber != null &&
                    PrimeColorCartridgeNumber.Equals(input.PrimeColorCartridgeNumber)
                )
                ;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Seed 41, times 59 per field, wrapping on overflow. With DisplayName null and
                // PrintHeat 0 the value is 41 * 59 + 0 = 2419 after the heat step. A null string
                // field is skipped rather than mixed in as zero.
                var hashCode = 41;

                if (DisplayName != null)
                    hashCode = hashCode * 59 + DisplayName.GetHashCode();

                hashCode = hashCode * 59 + PrintHeat.GetHashCode();

                hashCode = hashCode * 59 + PrintSpeed.GetHashCode();

                hashCode = hashCode * 59 + MaterialForm.GetHashCode();

                hashCode = hashCode * 59 + MaterialNumber.GetHashCode();

                hashCode = hashCode * 59 + ShieldThickness.GetHashCode();

                hashCode = hashCode * 59 + PrimeMagazineNumber.GetHashCode();

                if (PrimeColorCartridgeNumber != null)
                    hashCode = hashCode * 59 + PrimeColorCartridgeNumber.GetHashCode();

                return hashCode;
            }
        }
    }
}

/*
 * Data-contract record of roll material settings: heat, speed, whether the material is continuous,
 * and decimal gap, perforation and presentation measures, serialized under snake_case names.
 * Equality and hashing cover all seven properties in the same way as for card material. The roll
 * printer model passes heat and speed to the common helpers, picks the label sensor from
 * ContinuousMaterial and splits GapHeight into gap options.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace ThermomarkOld.Core.PrintParams
{
    [DataContract]
    public class MaterialParamsRoll : IEquatable<MaterialParamsRoll>, IMaterialParams<MaterialParamsCard>
    {
        /// <summary>
        /// All parameters are optional; the defaults null, 0, false and 0m are exactly the values
        /// the data members omit on serialization.
        /// </summary>
        public MaterialParamsRoll(string displayName = null, int printHeat = 0, int printSpeed = 0, bool continuousMaterial = false, decimal gapHeight = 0m, decimal perforationDepth = 0m, decimal presentationPosition = 0m)
        {
            DisplayName = displayName;
            PrintHeat = printHeat;
            PrintSpeed = printSpeed;
            ContinuousMaterial = continuousMaterial;
            GapHeight = gapHeight;
            PerforationDepth = perforationDepth;
            PresentationPosition = presentationPosition;
        }

        [DataMember(Name = "display_name", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        [DataMember(Name = "print_heat", EmitDefaultValue = false)]
        public int PrintHeat { get; set; }

        [DataMember(Name = "print_speed", EmitDefaultValue = false)]
        public int PrintSpeed { get; set; }

        /// <summary>
        /// With EmitDefaultValue = false a false value is left out, so a missing member here means
        /// non-continuous material, which the roll model maps to sensor LSD.
        /// </summary>
        [DataMember(Name = "continuous_material", EmitDefaultValue = false)]
        public bool ContinuousMaterial { get; set; }

        [DataMember(Name = "gap_height", EmitDefaultValue = false)]
        public decimal GapHeight { get; set; }

        [DataMember(Name = "perforation_depth", EmitDefaultValue = false)]
        public decimal PerforationDepth { get; set; }

        [DataMember(Name = "presentation_position", EmitDefaultValue = false)]
        public decimal PresentationPosition { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class ThermomarkRoll {\n");
            sb.Append("  DisplayName: ").Append(DisplayName).Append("\n");
            sb.Append("  PrintHeat: ").Append(PrintHeat).Append("\n");
            sb.Append("  PrintSpeed: ").Append(PrintSpeed).Append("\n");
            sb.Append("  ContinuousMaterial: ").Append(ContinuousMaterial).Append("\n");
            sb.Append("  GapHeight: ").Append(GapHeight).Append("\n");
            sb.Append("  PerforationDepth: ").Append(PerforationDepth).Append("\n");
            sb.Append("  PresentationPosition: ").Append(PresentationPosition).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        public override bool Equals(object input)
        {
            // Null, or any other type including a card object, makes the cast yield null and the
            // result false.
            return Equals(input as MaterialParamsRoll);
        }

        public bool Equals(MaterialParamsRoll input)
        {
            if (input == null)
                return false;

            // DisplayName is the only reference-typed field, and it compares equal when both sides
            // are null. GapHeight, PerforationDepth and PresentationPosition compare as decimals,
            // so 2.0m equals 2m.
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
                    ContinuousMaterial == input.ContinuousMaterial ||
                    ContinuousMaterial.Equals(input.ContinuousMaterial)
                ) &&
                (
                    GapHeight == input.GapHeight ||
                    GapHeight.Equals(input.GapHeight)
                ) &&
                (
                    PerforationDepth == input.PerforationDepth ||
                    PerforationDepth.Equals(input.PerforationDepth)
                ) &&
                (
                    PresentationPosition == input.PresentationPosition ||
                    PresentationPosition.Equals(input.PresentationPosition)
                )
                ;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Uses the same seed-41, factor-59 scheme as the card type and skips DisplayName
                // when it is null. The bool step adds 1 for true and 0 for false, so flipping
                // ContinuousMaterial changes the hash.
                var hashCode = 41;

                if (DisplayName != null)
                    hashCode = hashCode * 59 + DisplayName.GetHashCode();

                hashCode = hashCode * 59 + PrintHeat.GetHashCode();

                hashCode = hashCode * 59 + PrintSpeed.GetHashCode();

                hashCode = hashCode * 59 + ContinuousMaterial.GetHashCode();

                hashCode = hashCode * 59 + GapHeight.GetHashCode();

                hashCode = hashCode * 59 + PerforationDepth.GetHashCode();

                hashCode = hashCode * 59 + PresentationPosition.GetHashCode();

                return hashCode;
            }
        }
    }
}

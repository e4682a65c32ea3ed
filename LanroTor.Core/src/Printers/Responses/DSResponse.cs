namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has material size data for ESC/VCT command DS.
    /// </summary>
    public class DSResponse {
        /// <summary>
        /// Width in mm.
        /// </summary>
        public int Type { get; set; }
        public MaterialStatus Status { get; set; }

        /// <summary>
        /// Length in mm.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// The direction of the printing position.
        /// </summary>
        public int ColumnLeft { get; set; }

        /// <summary>
        /// internal width in mm.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// S/W version; 0: 2x.014, 1: 2x.016 and later
        /// </summary>
        public byte SGSerial { get; set; }
        /// <summary>
        /// Status is printed with its type name unless MaterialStatus overrides ToString.
        /// </summary>
        public override string ToString() {
            return string.Format("{{DS;{0},{1},{2},{3},{4},{5}|}}", Type, Status, Length, ColumnLeft, Width, SGSerial);
        }

        /// <summary>
        /// Only -1, an invalid material, counts as invalid; the unknown code -2 still passes.
        /// </summary>
        public bool IsTypeValid() {
            return (Type != -1);
        }
        /// <summary>
        /// LowBattery and CancelPrint do not make the status invalid.
        /// </summary>
        public bool IsStatusValid() {
            return !(Status.CabinOpen || Status.InvalidMaterial || Status.NoMaterial || Status.ScissorsError || Status.ValidationError);
        }

        /// <summary>
        /// Checks if the printing length exceeds the length of the material loaded on the machine
        /// </summary>
        /// <param name="printLength">print length in milimeters</param>
        /// <returns></returns>
        public bool IsLengthValid(float printLength) {
            // Both ends are inclusive, so a print exactly as long as the material passes.
            return ((printLength >= 0) && (printLength <= Length));
        }

        /// <summary>
        /// Indicates a material error occurred. Ex: material has a different type than expected.
        /// </summary>
        /// <returns></returns>
        public bool IsValidationError() {
            // Status must be set; on a default object it is null and this throws.
            return Status.ValidationError;
        }

    }
}

namespace Belrador.Common.Enums
{
    /// <summary>
    /// Canister sizes. Stored in configuration XML by name, so renaming a member breaks saved files.
    /// Canister1_4LREV2 comes last because it was added after Custom.
    /// </summary>
    public enum VolumeTypes
    {
        Canister100mL,
        Canister450mL,
        Canister600mL,
        Canister1L,
        Canister1_4L,
        Canister2_7L,
        Canister3_2L,
        Canister6L,
        Canister15L,
        Custom,
        Canister1_4LREV2
    }
}

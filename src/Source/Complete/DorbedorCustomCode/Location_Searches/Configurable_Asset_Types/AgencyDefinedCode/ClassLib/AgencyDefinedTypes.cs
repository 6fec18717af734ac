namespace Welririx.AssetManagement.AgencyDefined
{
    using System;
    /// <summary>
    /// Possible conditions that caused configuration check to fail
    /// </summary>
    public enum RepairType
    {
         /// <summary>
        /// Attribute or Relationship is defined, but the table or column are missing.
        /// </summary>
        MissingConfig = 0,

        /// <summary>
        /// Database is configured as the required type, but does not meet all the properties
        /// </summary>
        NameMisMatch = 1,
    }
}

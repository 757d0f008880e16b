using System;

namespace CYMERIX.TopoMap.Core.Licensing;

/// <summary>
/// The licensing plan tier.
/// </summary>
public enum Plan
{
    /// <summary>
    /// Free tier.
    /// </summary>
    Free = 0,

    /// <summary>
    /// Pro tier.
    /// </summary>
    Pro = 1
}

/// <summary>
/// The domain of terms possible on a license key.
/// </summary>
public enum LicenseTerm
{
    /// <summary>
    /// No license present.
    /// </summary>
    None = 0,

    /// <summary>
    /// Annual subscription.
    /// </summary>
    Annual = 1,

    /// <summary>
    /// Single day.
    /// </summary>
    Day = 2,

    /// <summary>
    /// Monthly subscription.
    /// </summary>
    Monthly = 3,

    /// <summary>
    /// Perpetual/Lifetime.
    /// </summary>
    Perpetual = 4,

    /// <summary>
    /// Custom expiration date specified.
    /// </summary>
    CustomDate = 5
}

/// <summary>
/// Available commercial offers.
/// </summary>
public enum Offer
{
    /// <summary>
    /// Monthly Pro license subscription.
    /// </summary>
    ProMonthly = 0
}

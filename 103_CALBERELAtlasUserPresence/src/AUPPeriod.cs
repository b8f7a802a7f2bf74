using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence
{
  #region Interfaces
  /// <summary>
  /// Gültigkeitszeitraum.
  /// </summary>
  /// <remarks>
  /// <para><b>Unendliche Gültigkeit wird immer als
  /// <see cref="IsUnlimited">IsUnlimited</see> == <b>true</b>
  /// angegeben und <u>nicht</u> über die Angabe eines
  /// bestimmten Zeitpunkts, der sehr lange in der Zukunft
  /// liegt.</b>
  /// </para>
  /// </remarks>
  public partial interface IAUPPeriod
  {
    /// <summary>
    /// Beginn des Gültigkeitszeitraums.
    /// <para>
    /// <b>
    /// Immer in UTC!
    /// </b>
    /// </para>
    /// <para>
    /// DateTime.MinValue if unlimited.
    /// </para>
    /// </summary>
    DateTime StartTime { get; set; }

    /// <summary>
    /// Ende des Gültigkeitszeitraums.
    /// <para>
    /// <b>
    /// Immer in UTC!
    /// </b>
    /// </para>
    /// <para>
    /// DateTime.MaxValue if unlimited.
    /// </para>
    /// </summary>
    DateTime EndTime { get; set; }
  }

  #endregion // Interfaces

  #region AUPPeriod
#if !SILVERLIGHT
  [Serializable]
#endif
  [DataContract]
  public class AUPPeriod : ICloneable, IAUPPeriod, IExtensibleDataObject
  {
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="a_utcStartDate">Gültigkeitsbeginn</param>
    /// <param name="a_utcEndDate">Gültigkeitsende, <b>unendlich wenn
    /// <see cref="IsUnlimited">IsUnlimited</see> == <b>true</b></b></param>
    /// <param name="clientLocalUtcOffsetInMinutes">Der aktuelle Offset in Minuten vom Client zu UTC (kann positiv/negative sein). z.B Client ist in MEZ dann einfach 60</param>
    public AUPPeriod(DateTime a_utcStartDate, DateTime a_utcEndDate, int? clientLocalUtcOffsetInMinutes = null)
    {
      if (a_utcStartDate.CompareTo(a_utcEndDate) > 0)
        throw new ArgumentException("a_utcStartDate > a_utcEndDate", "a_utcStartDate, a_utcEndDate");

      // Wichtig: MinValue kann nicht mit ToUniversal nach UTC konvertiert werden,
      // (out of range Exception!), deshalb kein ToUniversal.
      this.StartTime = a_utcStartDate;
      this.EndTime = a_utcEndDate;
      ClientLocalUtcOffsetInMinutes = clientLocalUtcOffsetInMinutes;
    }
    #endregion // Constructor

    #region NewPeriodUnlimited

    /// <summary>
    /// Neuer unbegrenzter Zeitraum
    /// <para>
    /// Entspricht <see cref="IsUnlimited">IsUnlimited</see> == <b>true</b>
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para><b>Unendliche Gültigkeit wird immer als
    /// <see cref="IsUnlimited">IsUnlimited</see> == <b>true</b>
    /// angegeben und <u>nicht</u> über die Angabe eines
    /// bestimmten Zeitpunkts, der sehr lange in der Zukunft
    /// liegt.</b>
    /// </para>
    /// </remarks>
    public static AUPPeriod NewPeriodUnlimited
    {
      get
      {
        return new AUPPeriod(DateTime.MinValue, DateTime.MaxValue);
      }
    }
    #endregion // NewPeriodUnlimited

    #region NewPeriodUnspecified

    /// <summary>
    /// Neuer Zeitraum zur Zeitraumangabe
    /// <see cref="AUPStatusDurations.Unspecified">AUPStatusDurations.Unspecified</see>.
    /// </summary>
    public static AUPPeriod NewPeriodUnspecified
    {
      get
      {
        return NewPeriod(AUPStatusDurations.Unspecified);
      }
    }

    #endregion // NewPeriodUnspecified

    #region NewPeriodEmpty
    /// <summary>
    /// Neuer Zeitraum von DateTime.MinValue bis DateTime.MinValue.
    /// </summary>
    public static AUPPeriod NewPeriodEmpty
    {
      get
      {
        return new AUPPeriod(DateTime.MinValue, DateTime.MinValue);
      }
    }
    #endregion // NewPeriodEmpty

    #region IsEmpty

    /// <summary>
    /// Angabe, ob der Zeitraum leer ist.
    /// <para>
    /// Entspricht <see cref="AUPPeriod.NewPeriodEmpty">NewPeriodEmpty</see>.
    /// </para>
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return StartTime == DateTime.MinValue && EndTime == DateTime.MinValue;
      }
    }

    #endregion // IsEmpty

    #region IsUnlimited
    /// <summary>
    /// Angabe, ob der Zeitraum unbegrenzt ist.
    /// <para>
    /// <b>Unendliche Gültigkeit wird immer als
    /// <see cref="IsUnlimited">IsUnlimited</see> == <b>true</b>
    /// angegeben und nicht über die Angabe eines
    /// bestimmten Zeitpunkts, der sehr lange in der Zukunft
    /// liegt.</b>
    /// </para>
    /// <para>
    /// Entspricht <see cref="AUPPeriod.NewPeriodUnlimited">NewPeriodUnlimited</see>.
    /// </para>
    /// </summary>
    public bool IsUnlimited
    {
      get
      {
        return StartTime == DateTime.MinValue
          && EndTime == DateTime.MaxValue;
      }
    }

    #endregion // IsUnlimited

    #region NewPeriod(a_...)

    #region (a_localEndTime)
    /// <summary>
    /// Neuer Zeitraum. Start <b>jetzt</b>, endet zur angebenen lokalen Zeit.
    /// Die Zeiten sind yy.MM.dd hh:mm:00!!
    /// </summary>
    public static AUPPeriod NewPeriod(DateTime a_localEndTime, int? a_clientLocalUtcOffset = null)
    {
      var now = DateTime.UtcNow;
      var result = NewPeriodUnlimited;

      result.StartTime = now.AddTicks(-(now.Ticks % 600000000));
      result.EndTime = a_localEndTime.ToUniversalTime();
      result.ClientLocalUtcOffsetInMinutes = a_clientLocalUtcOffset;

      // in Sonderfällen kann es vorkommen, dass ZeitraumEnde < ZeitraumStart
      // dies soll abgefangen werden.
      if (result.StartTime > result.EndTime)
      {
        result.EndTime = result.StartTime;
      }
      return result;
    }
    #endregion // (a_localEndTime)

    #region (a_duartions)
    /// <summary>
    /// Neuer Zeitraum. Start <b>jetzt</b>, endet entsprechend der angegebenen Zeitraumangabe.
    /// Die Zeiten sind yy.MM.dd hh:mm:00!!
    /// </summary>
    public static AUPPeriod NewPeriod(AUPStatusDurations a_durations, int? a_clientLocalUtcOffset = null)
    {
      var now = DateTime.UtcNow;
      AUPPeriod result;
      try
      {
        result = NewPeriodUnlimited;
        result.StartTime = now.AddTicks(-(now.Ticks % 600000000));
        result.ClientLocalUtcOffsetInMinutes = a_clientLocalUtcOffset;

        switch (a_durations)
        {
          case AUPStatusDurations.Permanent:
            result.EndTime = DateTime.MaxValue;
            break;
          case AUPStatusDurations.Minutes_5:
            result.EndTime = RoundToMinutes(now.AddMinutes(5), 0);
            break;
          case AUPStatusDurations.Minutes_10:
            result.EndTime = RoundToMinutes(now.AddMinutes(10), 0);
            break;
          case AUPStatusDurations.Minutes_15:
            result.EndTime = RoundToMinutes(now.AddMinutes(15), 0);
            break;
          case AUPStatusDurations.Minutes_20:
            result.EndTime = RoundToMinutes(now.AddMinutes(20), 5);
            break;
          case AUPStatusDurations.Minutes_25:
            result.EndTime = RoundToMinutes(now.AddMinutes(25), 5);
            break;
          case AUPStatusDurations.Minutes_30:
            result.EndTime = RoundToMinutes(now.AddMinutes(30), 5);
            break;
          case AUPStatusDurations.Minutes_35:
            result.EndTime = RoundToMinutes(now.AddMinutes(35), 5);
            break;
          case AUPStatusDurations.Minutes_40:
            result.EndTime = RoundToMinutes(now.AddMinutes(40), 5);
            break;
          case AUPStatusDurations.Minutes_45:
            result.EndTime = RoundToMinutes(now.AddMinutes(45), 5);
            break;
          case AUPStatusDurations.Minutes_50:
            result.EndTime = RoundToMinutes(now.AddMinutes(50), 5);
            break;
          case AUPStatusDurations.Minutes_55:
            result.EndTime = RoundToMinutes(now.AddMinutes(55), 5);
            break;
          case AUPStatusDurations.Hours_1:
            result.EndTime = RoundToMinutes(now.AddHours(1), 5);
            break;
          case AUPStatusDurations.Hours_2:
            result.EndTime = RoundToMinutes(now.AddHours(2), 5);
            break;
          case AUPStatusDurations.Hours_3:
            result.EndTime = RoundToMinutes(now.AddHours(3), 5);
            break;
          case AUPStatusDurations.Hours_4:
            result.EndTime = RoundToMinutes(now.AddHours(4), 5);
            break;
          case AUPStatusDurations.Hours_5:
            result.EndTime = RoundToMinutes(now.AddHours(5), 5);
            break;
          case AUPStatusDurations.Hours_6:
            result.EndTime = RoundToMinutes(now.AddHours(6), 5);
            break;
          case AUPStatusDurations.Hours_7:
            result.EndTime = RoundToMinutes(now.AddHours(7), 5);
            break;
          case AUPStatusDurations.Hours_8:
            result.EndTime = RoundToMinutes(now.AddHours(8), 5);
            break;
          case AUPStatusDurations.Hours_10:
            result.EndTime = RoundToMinutes(now.AddHours(10), 5);
            break;
          case AUPStatusDurations.Hours_12:
            result.EndTime = RoundToMinutes(now.AddHours(12), 5);
            break;
          case AUPStatusDurations.Hours_14:
            result.EndTime = RoundToMinutes(now.AddHours(14), 5);
            break;
          case AUPStatusDurations.Hours_16:
            result.EndTime = RoundToMinutes(now.AddHours(16), 5);
            break;
          case AUPStatusDurations.Hours_18:
            result.EndTime = RoundToMinutes(now.AddHours(18), 5);
            break;
          case AUPStatusDurations.Hours_20:
            result.EndTime = RoundToMinutes(now.AddHours(20), 5);
            break;
          case AUPStatusDurations.Hours_24:
            result.EndTime = RoundToMinutes(now.AddHours(24), 5);
            break;
          case AUPStatusDurations.Today:

            if (a_clientLocalUtcOffset.HasValue)
            {
              result.EndTime = now.AddMinutes(a_clientLocalUtcOffset.Value).AddDays(1).Date.AddMinutes(-1 * a_clientLocalUtcOffset.Value).ToUniversalTime();
            }
            else
            {
              result.EndTime = DateTime.Now.AddDays(1).Date.ToUniversalTime();
            }
            break;
          case AUPStatusDurations.ThisWeek:
            if (a_clientLocalUtcOffset.HasValue)
            {
              result.EndTime = now.AddMinutes(a_clientLocalUtcOffset.Value).AddDays(((7 - (int)now.AddMinutes(a_clientLocalUtcOffset.Value).DayOfWeek) % 7) + 1).Date.AddMinutes(-1 * a_clientLocalUtcOffset.Value).ToUniversalTime();
            }
            else
            {
              result.EndTime = DateTime.Now.AddDays(((7 - (int)DateTime.Today.DayOfWeek) % 7) + 1).Date.ToUniversalTime();
            }

            break;
          case AUPStatusDurations.ThisMonth:

            if (a_clientLocalUtcOffset.HasValue)
            {
              var clientNow = now.AddMinutes(a_clientLocalUtcOffset.Value);
              result.EndTime = clientNow.AddDays(DateTime.DaysInMonth(clientNow.Year, clientNow.Month) - clientNow.Day + 1).Date.AddMinutes(-1 * a_clientLocalUtcOffset.Value).ToUniversalTime();
            }
            else
            {
              result.EndTime = DateTime.Now.AddDays(DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) - DateTime.Now.Day + 1).Date.ToUniversalTime();
            }

            break;
          case AUPStatusDurations.ThisYear:

            if (a_clientLocalUtcOffset.HasValue)
            {
              result.EndTime = new DateTime(now.AddMinutes(a_clientLocalUtcOffset.Value).Year + 1, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMinutes(-1 * a_clientLocalUtcOffset.Value).ToUniversalTime();
            }
            else
            {
              result.EndTime = new DateTime(DateTime.Now.Year + 1, 1, 1).ToUniversalTime();
            }
            break;

          case AUPStatusDurations.Unlimited:
            result = NewPeriodUnlimited;
            break;

          default:
            return NewPeriodEmpty;
        }
      }
      catch
      {
        return NewPeriodEmpty;
      }
      return result;
    }
    #endregion // (a_duartions)
    #endregion // NewPeriod(a_...)



    #region RoundToMinutes
    /// <summary>
    /// Rundet die Zeit auf die angegebene Anzahl von Minuten.
    /// Berücksichtigt dabei die Datumsangaben.
    /// <para>
    /// Die Sekunden und Tics dabei immer auf 0 gesetzt.
    /// </para>
    /// </summary>
    /// <remarks>
    /// Wird bei der Rundung auf/ab ein gleicher Abstand erkannt, wird 
    /// grundsätzlich aufgerundet
    /// </remarks>
    static public DateTime RoundToMinutes(DateTime a_time, int a_unit = 5)
    {
      try
      {
        a_time = a_time.AddSeconds(60 - a_time.Second).AddTicks(-(a_time.Ticks % 10000000));

        if (a_unit > 0)
        {
          int rest = a_time.Minute % a_unit;

          if (rest >= a_unit / 2.0)
          {
            a_time = a_time.AddMinutes(a_unit - rest);
          }
          else
          {
            a_time = a_time.AddMinutes(-rest);
          }
        }
      }
      catch
      {
      }
      return a_time;
    }
    #endregion // RoundToMinutes

    #region IsDateIncluded
    /// <summary>
    /// Angabe, ob ein Zeitpunkt im Zeitraum enthalten ist.
    /// </summary>
    /// <param name="a_utcDate">
    /// Zu untersuchender Zeitpunkt <b>in UTC</b>
    /// </param>
    /// <returns>
    /// <b>true</b> wenn der Zeitpunkt im Zeitraum liegt
    /// (Grenzen waren inklusiv)
    /// <para>
    /// <b>false</b> wenn der Zeitpunkt nicht im Zeitraum liegt
    /// (Grenzen waren inklusiv)
    /// </para>
    /// </returns>
    /// <exception cref="ArgumentException">
    /// Wenn die übergebene Datumsangabe ungültig ist.
    /// </exception>
    public bool IsDateIncluded(DateTime a_utcDate)
    {
      int comp1, comp2;
      try
      {
        comp1 = this.StartTime.CompareTo(a_utcDate);
        comp2 = this.EndTime.CompareTo(a_utcDate);
      }
      catch (ArgumentException)
      {
        throw new ArgumentException(ResX.Ids_ValueTypeIsNotValid("DateTime"),
          "a_utcDate");
      }

      // ok, wenn a_utcDate im Zeitraum liegt
      return (comp1 <= 0 && comp2 >= 0);
    }
    #endregion // IsDateIncluded

    #region IsMoreSpecificAs
    /// <summary>
    /// Angabe, ob der Zeitraum „genauer“ ist als der Vergleichszeitraum.
    /// <para>
    /// Genauigkeitskriterien: Späterer Beginn, wenn Beginn gleich, 
    /// früheres Ende
    /// </para>
    /// </summary>
    public bool IsMoreSpecificAs(IAUPPeriod a_period)
    {
      if (this.StartTime > a_period.StartTime)
        return true;

      if (this.StartTime < a_period.StartTime)
        return false;

      if (this.EndTime < a_period.EndTime)
        return true;

      return false;
    }
    #endregion // IsMoreSpecificAs

    #region StartTime
    /// <summary>
    /// Beginn des Gültigkeitszeitraums.
    /// <para>
    /// <b>
    /// Immer in UTC!
    /// </b>
    /// </para>
    /// <para>
    /// DateTime.MinValue if unlimited.
    /// </para>
    /// </summary>
    [DataMember]
    public DateTime StartTime { get; set; }
    #endregion // StartTime

    #region EndTime
    /// <summary>
    /// Ende des Gültigkeitszeitraums.
    /// <para>
    /// <b>
    /// Immer in UTC!
    /// </b>
    /// </para>
    /// <para>
    /// DateTime.MaxValue if unlimited.
    /// </para>
    /// </summary>
    [DataMember]
    public DateTime EndTime { get; set; }
    #endregion // EndTime
    #region ClientUtcOffsetInMinutes
    /// <summary>
    /// The client local UTC offset in minutes (can be positiv/negative). for example Client UTC 1, then this property will be 60
    /// </summary>
    public int? ClientLocalUtcOffsetInMinutes { get; set; }
    #endregion // ClientUtcOffsetInMinutes

    #region Equals
    /// <summary>
    /// Equals-Member überschrieben: Sofern das Ziel einen Zeitraum ausweist,
    /// wird geprüft, ob die Start- und Endzeitpunkte übereinstimmen.
    /// </summary>
    public override bool Equals(Object a_other)
    {
      if (a_other == null)
      {
        return false;
      }
      if (!(a_other is AUPPeriod))
      {
        return false;
      }
      //
      // Wegen der Speicherung in SP_Services.tblUserPresenceH.Display_durationH
      // dürfen die Milli- und Tick-Zahlen in den Zeiträumen NIE verglichen
      // werden
      //
      if (StartTime.Date
        .Equals(((AUPPeriod)a_other).StartTime.Date) == false)
      {
        return false;
      }
      if ((int)StartTime.TimeOfDay.TotalSeconds
        != (int)((AUPPeriod)a_other).StartTime.TimeOfDay.TotalSeconds)
      {
        return false;
      }
      if (EndTime.Date
        .Equals(((AUPPeriod)a_other).EndTime.Date) == false)
      {
        return false;
      }
      if ((int)EndTime.TimeOfDay.TotalSeconds
        != (int)((AUPPeriod)a_other).EndTime.TimeOfDay.TotalSeconds)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// GetHashCode, bei Equals überschrieben (Kombination der Hash-Codes
    /// von Start- und Endzeitpunkten).
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      return ATCSServices.CombineHashCodes(
          (StartTime.Ticks / TimeSpan.TicksPerSecond).GetHashCode(),
          (EndTime.Ticks / TimeSpan.TicksPerSecond).GetHashCode());
    }

    /// <summary>
    /// Operator == überschrieben, da Equals überschrieben wurde.
    /// </summary>
    public static bool operator ==(AUPPeriod a_first, AUPPeriod a_second)
    {
      // Einfache Objektprüfungen zu null
      if ((object)a_first == null)
      {
        if ((object)a_second == null)
          return true;
        else
          return false;
      }

      return a_first.Equals(a_second);
    }

    /// <summary>
    /// Operator überschrieben, da der == Operator überschrieben wurde.
    /// </summary>
    public static bool operator !=(AUPPeriod a_first, AUPPeriod a_second)
    {
      // Einfache Objektprüfungen zu null
      if ((object)a_first == null)
      {
        if ((object)a_second != null)
          return true;
        else
          return false;
      }

      return (!a_first.Equals(a_second));
    }
    #endregion // Equals

    #region Display
    /// <summary>
    /// UserFriendly-String abfragen
    /// </summary>
    public string Display
    {
      get
      {
        try
        {
          System.Globalization.CultureInfo culture = ATResourceServices.CurrentResourceCultureInfo;
          return AUPPeriodHelper.GetValidityPeriodDisplayTime(this, culture.TwoLetterISOLanguageName);
        }
        catch (Exception)
        {
          return string.Format("AUPPeriod({0}-{1})", this.StartTime, this.EndTime);
        }
      }
    }
    #endregion // Display

    #region Clone
    /// <summary>
    /// Create a copy
    /// </summary>
    /// <remarks>
    /// Führt nur MemberwiseClone aus.
    /// </remarks>
    public AUPPeriod Clone()
    {
      return (AUPPeriod)MemberwiseClone();
    }
    #endregion // Clone

    #region ICloneable Members

    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion // ICloneable Members

    #region KindCorrection
    /// <summary>
    /// Is called after a deserialization proccess
    /// to correct the Start- and EndTime if required.
    /// </summary>
    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {
      // Marker setzen, dass die Zeiten in UTC angegeben sind
      this.StartTime = DateTime.SpecifyKind(this.StartTime, DateTimeKind.Utc);
      this.EndTime = DateTime.SpecifyKind(this.EndTime, DateTimeKind.Utc);
    }
    #endregion // KindCorrection

    #region ToString
    /// <summary>
    /// Zeichenkettendarstellung abfragen
    /// </summary>
    public override string ToString()
    {
      try
      {
        return AUPPeriodHelper.GetValidityPeriodDisplayTime(this, "de");
      }
      catch (Exception)
      {
        return string.Format("AUPPeriod({0}-{1})",
          this.StartTime, this.EndTime);
      }
    }
    #endregion // ToString

    #region ExtensionData
    public ExtensionDataObject ExtensionData { get; set; }
    #endregion // ExtensionData

  }
  #endregion // AUPPeriod

}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas
{
  /// <summary>
  /// <para lang="cs">
  /// Třída pro výsledek operace.
  /// </para>
  /// </summary>
  [Serializable]
  [DataContract]
  public class ATOperationResult : IExtensibleDataObject
  {
    #region Constructors

    /// <summary>
    /// <para lang="cs">
    /// Konstruktor (výchozí).
    /// </para>
    /// </summary>
    public ATOperationResult()
    {
      // A new result starts out successful with an empty message list, so a result that only ever
      // receives messages still reports success.
      _messages = new List<string>();
      Success = true;
    }

    #endregion

    #region Static methods

    /// <summary>
    /// <para lang="cs">
    /// Vytvoření instance pro výsledek operace s příznakem úspěchu.
    /// </para>
    /// </summary>
    /// <returns>
    /// <para lang="cs">Instance třídy <see cref="ATOperationResult"/> reprezentující výsledek operace s příznakem úspěchu.</para>
    /// </returns>
    public static ATOperationResult CreateSucceeded()
    {
      return
        new ATOperationResult()
        {
          Success = true
        };
    }

    /// <summary>
    /// <para lang="cs">
    /// Vytvoření instance pro výsledek operace s příznakem neúspěchu.
    /// </para>
    /// </summary>
    /// <param name="a_errorMessage">
    /// <para lang="cs">
    /// Text relevantní pro chybu.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Instance třídy <see cref="ATOperationResult"/> reprezentující výsledek operace s příznakem neúspěchu.</para>
    /// </returns>
    public static ATOperationResult CreateFailed(string a_errorMessage)
    {
      // The failure flag and the message are set together, so a failed result always carries at
      // least one message entry, even when the text passed in is null.
      ATOperationResult operationResult =
        new ATOperationResult()
        {
          Success = false
        };
      operationResult.AddMessage(a_errorMessage);
      return operationResult;
    }

    /// <summary>
    /// <para lang="cs">
    /// Vytvoření nové instance slučováním kolekce výsledku operací.
    /// </para>
    /// </summary>
    /// <param name="a_results">
    /// <para lang="cs">
    /// Kolekce výsledku operací
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Instance třídy <see cref="ATOperationResult"/> reprezentující slučování kolekce výsledku operací.</para>
    /// </returns>
    public static ATOperationResult Merge(params ATOperationResult[] a_results)
    {
      // The merged result starts as successful and turns to failure as soon as any input has
      // failed. Messages from every input are kept in input order, including those from successful
      // results. Passing no results gives a successful result with no messages.
      ATOperationResult mergedResult = new ATOperationResult();
      foreach (ATOperationResult result in a_results)
      {
        // Messages are copied into the merged list. Changing an input afterwards does not affect
        // the merged result.
        mergedResult.AddMessages(result.Messages);
        if (result.Failed)
        {
          mergedResult.Success = false;
        }
      }

      return mergedResult;
    }
    #endregion

    #region Mathods

    /// <summary>
    /// <para lang="cs">
    /// Přidá zprávu vztahující se k danému elementu v kontextu výsledků operací do kolekce.
    /// V rámci třídy <see cref="ATOperationResult"/> se používá prázdné označení, protože element právě je.
    /// </para>
    /// </summary>
    /// <param name="a_message">
    /// <para lang="cs">
    /// Zpráva vztahující se k danému elementu v kontextu výsledků operací.
    /// </para>
    /// </param>
    public void AddMessage(string a_message)
    {
      // Null and duplicate messages are stored as given. Adding a message never changes the
      // success flag.
      _messages.Add(a_message);
    }

    /// <summary>
    /// <para lang="cs">
    /// Přidá kolekci zpráv vztahujících se k danému elementu v kontextu výsledků operací systému (například: <see cref="System.Collections.Generic.List{String}"/>) do kolekce.
    /// V rámci třídy <see cref="ATOperationResult"/> se používá prázdné označení, protože element právě je.
    /// </para>
    /// </summary>
    /// <param name="a_messages">
    /// <para lang="cs">
    /// Kolekce zpráv vztahujících se k jednu elementu v kontextu výsledků operací systému (například: <see cref="System.Collections.Generic.List{String}"/>).
    /// </para>
    /// </param>
    public void AddMessages(IEnumerable<string> a_messages)
    {
      _messages.AddRange(a_messages);
    }

    /// <summary>
    /// <para lang="cs">
    /// Načte zprávy z kolekce, propojí jedněcharakterem a vrátí obsahující řetězec.
    /// </para>
    /// </summary>
    /// <returns>
    /// <para lang="cs">Řetězec propojených zpráv z kolekce.</para>
    /// </returns>
    public string GetConcatenatedMessages()
    {
      // Messages are joined with line breaks between them and no break after the last one. For
      // example, "a" and "b" give "a", a newline, then "b". An empty list gives an empty string.
      StringBuilder sb = new StringBuilder();
      bool first = true;
      foreach (string message in _messages)
      {
        if (!first)
        {
          sb.AppendLine();
        }
        first = false;
        sb.Append(message);
      }
      return sb.ToString();
    }

    #endregion

    #region Properties

    /// <summary>
    /// <para lang="cs">
    /// Příznak úspěchu v případě že se jedná o šablonu s referenčním typem vrací <see langword="true" />.
    /// </para>
    /// </summary>
    [DataMember]
    public bool Success { get; set; }

    /// <summary>
    /// <para lang="cs">
    /// Příznak neúspěchu v případě že se jedná o šablonu s referenčním typem vrací <see langword="false" />.
    /// </para>
    /// </summary>
    public bool Failed
    {
      get
      {
        // This is derived from Success and is not serialized, so it always agrees with the success
        // flag after deserialization.
        return !Success;
      }
    }

    /// <summary>
    /// <para lang="cs">
    /// Kolekce zpráv pro danný prvek v relaci s výsledkem operace vracenou všemi metoodami této třídy.
    /// V rámci třídy <see cref="ATOperationResult"/> se používá prázdné označení, protože element právě je.
    /// Je zde určen pro slučování jednotlivých <see cref="ATOperationResult"/>, které se odkazují k jednomu elementu v kontextu výsledků
    /// operací systému.
    /// </para>
    /// </summary>
    [DataMember]
    private List<string> _messages;

    /// <summary>
    /// Callers get a read-only view of the list itself rather than a copy, so later calls to
    /// AddMessage show up in a view obtained earlier.
    /// </summary>
    public IReadOnlyList<string> Messages
    {
      get
      {
        return _messages;
      }
    }

    #endregion

    #region IExtensibleDataObject Members

    /// <summary>
    /// This holds data members that this contract does not know about, so they survive a
    /// deserialize and reserialize round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    #endregion
  }

  /// <summary>
  /// <para lang="cs">
  /// Třída pro výsledek operace s daty.
  /// </para>
  /// </summary>
  /// <typeparam name="T">
  /// <para lang="cs">
  /// Typ dat v případě úspěšné operace.
  /// </para>
  /// </typeparam>
  [Serializable]
  [DataContract]
  public class ATOperationResult<T> : ATOperationResult
  {
    /// <summary>
    /// <para lang="cs">
    /// Konstruktor (výchozí).
    /// </para>
    /// </summary>
    public ATOperationResult()
      : base()
    {
      // On failure, and on a default-constructed instance, Data stays at the default for T, which
      // is null for reference types.
      Data = default(T);
    }

    /// <summary>
    /// <para lang="cs">
    /// Vytvoření instance pro výsledek operace v případě úspěchu.
    /// </para>
    /// </summary>
    /// <param name="a_data">
    /// <para lang="cs">
    /// Data vzniklá v rámci operace.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Instance třídy <typeparamref name="T"/> reprezentující úspěchu operace.</para>
    /// </returns>
    public static ATOperationResult<T> CreateSucceeded(T a_data)
    {
      return
        new ATOperationResult<T>()
        {
          Data = a_data,
          Success = true
        };
    }

    /// <summary>
    /// <para lang="cs">
    /// Vytvoření instance pro výsledek operace v případě chyby.
    /// </para>
    /// </summary>
    /// <param name="a_errorMessage">
    /// <para lang="cs">
    /// Text relevantní pro chybu.
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Instance třídy <typeparamref name="T"/> reprezentující chybu operace.</para>
    /// </returns>
    public new static ATOperationResult<T> CreateFailed(string a_errorMessage)
    {
      // Data is left at its default even though the result is failed, so callers must check Failed
      // before reading Data.
      ATOperationResult<T> operationResult =
        new ATOperationResult<T>()
        {
          Data = default(T),
          Success = false
        };
      operationResult.AddMessage(a_errorMessage);
      return operationResult;
    }

    /// <summary>
    /// <para lang="cs">
    /// Vytvoření nové instance slučováním kolekce výsledku operací.
    /// </para>
    /// </summary>
    /// <param name="a_results">
    /// <para lang="cs">
    /// Kolekce výsledku operací
    /// </para>
    /// </param>
    /// <returns>
    /// <para lang="cs">Instance třídy <typeparamref name="T"/> reprezentující slučování kolekce výsledku operací.</para>
    /// </returns>
    public static ATOperationResult<T> Merge(params ATOperationResult<T>[] a_results)
    {
      // The merge keeps no data from the inputs. The merged Data is always default(T), even when
      // every input succeeded.
      ATOperationResult<T> mergedResult = new ATOperationResult<T>();
      foreach (ATOperationResult<T> result in a_results)
      {
        mergedResult.AddMessages(result.Messages);
        if (result.Failed)
        {
          mergedResult.Success = false;
        }
      }

      return mergedResult;
    }

    /// <summary>
    /// <para lang="cs">
    /// Data výsledku operace v případě že se jedná o šablonu s referenčním typem a operace úspěšně skončila.
    /// V případě chyby a v případě že se jedná o šablonu s referenčním typem vrací <see langword="null"/>.
    /// </para>
    /// </summary>
    [DataMember]
    public T Data { get; set; }

  }
}

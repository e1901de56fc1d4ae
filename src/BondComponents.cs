/*
 * Models a bond of the CDR module with its contacts, its deposit and release transactions and its
 * links to applications of any product family, each a Component row whose add, update and delete
 * methods call InsertRow, UpdateRow or DeleteRow. A Bond owns three BondCollections whose Bond
 * property is the owner key: LoadByKey points each at BondKey and loads it, and Balance reloads
 * the transactions only when they are held for another key. AddBond inserts the bond row first
 * and, when ProcessCollectionsRecursively is set, copies BondKey into each held child before
 * adding it. Removing an application link is refused while a transaction of that bond names the
 * application.
 */
using System;
using Welririx.Bizpartner.CDB;
using Welririx.CDB;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// Product families of the CDR applications; the values are the family keys the bond search
    /// uses.
    /// </summary>
    public enum CDRProductFamily
    {
        Use = 2,
        Planning = 3,
        Building = 7,
        Project = 8
    }

    public interface IBondBase : IComponent
    {
        BondCollection BondContacts { get; }
        BondCollection BondTransactions { get; }
        BondCollection BondApplications { get; }
    }

    /// <summary>
    /// BondType, BondClass and ReceivedBy are get-only through this interface although Bond gives
    /// them public setters, so a caller holding an IBond can change their contents but not replace
    /// them.
    /// </summary>
    public interface IBond : IBondBase
    {
        int BondKey { get; set; }
        bool ProcessCollectionsRecursively { get; set; }
        CodeValue BondType { get; }
        CodeValue BondClass { get; }
        Employee ReceivedBy { get; }
        DateTime ReceivedDateTime { get; set; }
        string BondNumber { get; set; }
        bool PolicyBond { get; set; }
        string Comments { get; set; }
        DateTime ExpireDate { get; set; }
        decimal Balance { get; }
        Result AddBond();
        Result DeleteBond();
    }

    public interface IBondContact : IComponent
    {
        int BondContactKey { get; set; }
        Contact Contact { get; }
        CodeValue Capacity { get; }
        string Comments { get; set; }
        IBond Bond { get; }
        Result AddBondContact();
        Result Update();
        Result DeleteBondContact();
    }

    public interface IBondTransaction : IComponent
    {
        int BondTransactionKey { get; set; }
        /// <summary>
        /// Bond.Balance adds Amount as is, or subtracts it when TransactionType.Code is "Release",
        /// so the sign of a stored amount is kept: a negative Release raises the balance.
        /// </summary>
        decimal Amount { get; set; }
        IApplication Application { get; }
        Employee AppliedBy { get; set; }
        DateTime AppliedDateTime { get; set; }
        CodeValue TransactionType { get; }
        DateTime CloseDate { get; set; }
        string Comments { get; set; }
        string ItemType { get; set; }
        IBond Bond { get; }
        Result AddBondTransaction();
        Result UpdateBondTransaction();
        Result DeleteBondTransaction();
    }

    public interface IBondApplication : IComponent
    {
        int BondApplicationKey { get; set; }
        IApplication Application { get; }
        string Comments { get; set; }
        IBond Bond { get; }
        Result AddBondApplication();
        Result UpdateBondApplication();
        Result DeleteBondApplication();
    }

    public interface IApplication : IComponent
    {
        int ApplicationKey { get; set; }
        CDRProductFamily CDRProductFamily { get; }
        int CDRProductFamilyApplicationKey { get; }
    }

    /// <summary>
    /// Rows of one bond: Load reads those whose Bond column equals Bond.
    /// </summary>
    public class BondCollection : ComponentCollection
    {
        public BondCollection(Type itemType)
            : base(itemType, "Bond")
        {
        }

        /// <summary>
        /// Typed view of the base Owner key; Balance compares it with BondKey to decide whether the
        /// rows in memory are the bond's own.
        /// </summary>
        public int Bond
        {
            get { return Owner; }
            set { Owner = value; }
        }
    }

    public class Bond : Component, IBond
    {
        public Bond()
        {
            // The item types given here must match the element types the foreach loops in Balance
            // and AddBond cast to, or those loops throw InvalidCastException.
            BondContacts = new BondCollection(typeof(BondContact));
            BondTransactions = new BondCollection(typeof(BondTransaction));
            BondApplications = new BondCollection(typeof(BondApplication));
        }

        public int BondKey { get; set; }
        public CodeValue BondType { get; set; } = new CodeValue();
        public CodeValue BondClass { get; set; } = new CodeValue();
        public Employee ReceivedBy { get; set; } = new Employee();
        public DateTime ReceivedDateTime { get; set; }
        public string BondNumber { get; set; }
        public bool PolicyBond { get; set; }
        public string Comments { get; set; }
        public DateTime ExpireDate { get; set; }
        public BondCollection BondContacts { get; private set; }
        public BondCollection BondTransactions { get; private set; }
        public BondCollection BondApplications { get; private set; }

        /// <summary>
        /// With this set, AddBond also stores the contacts, transactions and links held in memory.
        /// </summary>
        [NotStored]
        public bool ProcessCollectionsRecursively { get; set; }

        /// <summary>
        /// The deposits less the releases of the bond's transactions, read for the bond's key when
        /// the transactions held are another bond's.
        /// </summary>
        public decimal Balance
        {
            get
            {
                // Reloads only when the held rows belong to another key, for example after BondKey
                // changes from 10 to 12; when the keys match it sums the rows the collection holds
                // without a query.
                if (BondTransactions.Bond != BondKey)
                {
                    BondTransactions.Bond = BondKey;
                    BondTransactions.Load();
                }
                decimal balance = 0;
                foreach (BondTransaction transaction in BondTransactions)
                {
                    // Example: deposits of 500 and 200 and a Release of 300 give 500 + 200 - 300 =
                    // 400; the comparison is case-sensitive, so any other code, "release"
                    // included, counts as a deposit.
                    balance += transaction.TransactionType.Code == "Release" ? -transaction.Amount : transaction.Amount;
                }
                return balance;
            }
        }

        /// <summary>
        /// Loads the bond with its contacts, transactions and links.
        /// </summary>
        public override Result LoadByKey()
        {
            // The collections are pointed at BondKey and loaded whether or not the base load
            // succeeded, and only the base load's Result is returned.
            Result result = base.LoadByKey();
            foreach (BondCollection collection in new[] { BondContacts, BondTransactions, BondApplications })
            {
                collection.Bond = BondKey;
                collection.Load();
            }
            return result;
        }

        public Result AddBond()
        {
            // Children are written only after the bond row's insert succeeds; when it fails,
            // nothing else is added and its Result is returned.
            Result result = InsertRow();
            if (result.IsSuccess && ProcessCollectionsRecursively)
            {
                foreach (BondContact contact in BondContacts)
                {
                    // The key is written into the child's own Bond object, a separate Bond
                    // instance by default, rather than linking the child to this bond.
                    contact.Bond.BondKey = BondKey;
                    // Results accumulate with +=, so a failing child does not stop the remaining
                    // children from being added.
                    result += contact.AddBondContact();
                }
                foreach (BondTransaction transaction in BondTransactions)
                {
                    transaction.Bond.BondKey = BondKey;
                    result += transaction.AddBondTransaction();
                }
                foreach (BondApplication application in BondApplications)
                {
                    application.Bond.BondKey = BondKey;
                    result += application.AddBondApplication();
                }
                // Marks all three collections as belonging to BondKey, so a later Balance sums the
                // in-memory transactions instead of reloading them.
                BondContacts.Bond = BondTransactions.Bond = BondApplications.Bond = BondKey;
            }
            return result;
        }

        public Result DeleteBond()
        {
            return DeleteRow();
        }
    }

    public class BondContact : Component, IBondContact
    {
        public int BondContactKey { get; set; }
        public IBond Bond { get; set; } = new Bond();
        public Contact Contact { get; set; } = new Contact();
        public CodeValue Capacity { get; set; } = new CodeValue();
        public string Comments { get; set; }

        public Result AddBondContact()
        {
            return InsertRow();
        }

        public Result Update()
        {
            return UpdateRow();
        }

        public Result DeleteBondContact()
        {
            return DeleteRow();
        }
    }

    public class BondTransaction : Component, IBondTransaction
    {
        public int BondTransactionKey { get; set; }
        public IBond Bond { get; set; } = new Bond();
        public decimal Amount { get; set; }
        public IApplication Application { get; set; } = new Application();
        public Employee AppliedBy { get; set; } = new Employee();
        public DateTime AppliedDateTime { get; set; }
        public CodeValue TransactionType { get; set; } = new CodeValue();
        public DateTime CloseDate { get; set; }
        public string Comments { get; set; }
        public string ItemType { get; set; }

        public Result AddBondTransaction()
        {
            return InsertRow();
        }

        public Result UpdateBondTransaction()
        {
            return UpdateRow();
        }

        public Result DeleteBondTransaction()
        {
            return DeleteRow();
        }
    }

    public class BondApplication : Component, IBondApplication
    {
        /// <summary>
        /// Error code of the Result DeleteBondApplication returns when it refuses to delete the
        /// link.
        /// </summary>
        public const long ApplicationUsedByTransaction = 2319996L;

        public int BondApplicationKey { get; set; }
        public IBond Bond { get; set; } = new Bond();

        [Column("ApKey")]
        public IApplication Application { get; set; } = new Application();
        public string Comments { get; set; }

        public Result AddBondApplication()
        {
            return InsertRow();
        }

        public Result UpdateBondApplication()
        {
            return UpdateRow();
        }

        /// <summary>
        /// Refused while a transaction of the same bond uses the application.
        /// </summary>
        public Result DeleteBondApplication()
        {
            // Queries BondTransaction with the link's in-memory bond and application keys; a
            // single match, say a transaction of bond 12 on application 40, refuses the delete,
            // and the link row stays.
            if (DataProvider.Current.Query("select BondTransactionKey from BondTransaction where Bond = @p0 and Application = @p1",
                Bond.BondKey, Application.ApplicationKey).Rows.Count > 0)
            {
                return new Result(this, ApplicationUsedByTransaction, ResultSeverity.Error, "A transaction of the bond uses the application.");
            }
            return DeleteRow();
        }
    }

    /// <summary>
    /// An application of any family; key 1 is the reserved unknown application. Its family is
    /// read for the key it holds.
    /// </summary>
    public class Application : Component, IApplication
    {
        /// <summary>
        /// Backing fields of the family values; the getters call EnsureLoaded before reading them,
        /// the setters write them directly.
        /// </summary>
        private CDRProductFamily m_CDRProductFamily;
        private int m_CDRProductFamilyApplicationKey;

        public Application()
        {
            // Items are BondApplication rows owned through column ApKey, the column
            // BondApplication maps its Application property to.
            BondApplications = new ComponentCollection(typeof(BondApplication), "ApKey");
        }

        public int ApplicationKey { get; set; }

        public CDRProductFamily CDRProductFamily
        {
            get { EnsureLoaded(); return m_CDRProductFamily; }
            set { m_CDRProductFamily = value; }
        }

        /// <summary>
        /// The application's key in its family's table.
        /// </summary>
        public int CDRProductFamilyApplicationKey
        {
            get { EnsureLoaded(); return m_CDRProductFamilyApplicationKey; }
            set { m_CDRProductFamilyApplicationKey = value; }
        }

        /// <summary>
        /// The bonds linked to the application.
        /// </summary>
        public ComponentCollection BondApplications { get; private set; }

        public override Result LoadByKey()
        {
            Result result = base.LoadByKey();
            // As in Bond.LoadByKey, the collection is keyed and loaded after the base load
            // whatever its outcome, and only the base Result is returned.
            BondApplications.Owner = ApplicationKey;
            BondApplications.Load();
            return result;
        }
    }
}

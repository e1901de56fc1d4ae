-- Tables of the Bond module and of the CDR applications it links to.
create table Bond (BondKey integer primary key autoincrement, BondType text, BondClass text, ReceivedBy integer,
  ReceivedDateTime datetime, BondNumber text, PolicyBond integer, Comments text, ExpireDate datetime);
create table BondContact (BondContactKey integer primary key autoincrement, Bond integer, Contact integer,
  Capacity text, Comments text);
create table BondTransaction (BondTransactionKey integer primary key autoincrement, Bond integer, Amount numeric,
  Application integer, AppliedBy integer, AppliedDateTime datetime, TransactionType text, CloseDate datetime,
  Comments text, ItemType text);
create table BondApplication (BondApplicationKey integer primary key autoincrement, Bond integer, ApKey integer,
  Comments text);
create table Application (ApplicationKey integer primary key autoincrement, CDRProductFamily integer,
  CDRProductFamilyApplicationKey integer);
-- Key 1 is the reserved unknown application.
insert into Application (ApplicationKey, CDRProductFamily, CDRProductFamilyApplicationKey) values (1, 0, 0);
create table BuildingApplication (BuildingApplicationKey integer primary key autoincrement, ApplicationNumber text,
  Application integer);
create table PlanningApplication (PlanningApplicationKey integer primary key autoincrement, ApplicationNumber text,
  Application integer);
create table ProjectApplication (ProjectApplicationKey integer primary key autoincrement, ApplicationNumber text,
  Application integer);
create table UseApplication (UseApplicationKey integer primary key autoincrement, ApplicationNumber text,
  Application integer);

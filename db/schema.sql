-- Tables of the business objects: prefix pal_ + class name without its leading "o".
-- Flags are smallint 0/1. Identifiers are unquoted, so PostgreSQL folds them to lower case.
create or replace function isnull(anycompatible, anycompatible) returns anycompatible as 'select coalesce($1,$2)' language sql immutable;

create table pal_Calendar (
    "recid" serial primary key,
    "datesaved" timestamp,
    "dateupdated" timestamp,
    "defaultview" text,
    "description" text,
    "firstdayofweek" text,
    "interval" integer,
    "isaccessrestricted" smallint default 0,
    "isactive" smallint default 0,
    "isdoublebook" smallint default 0,
    "name" text,
    "sequence" integer,
    "useridsaved" integer,
    "useridupdated" integer
);

create table pal_CalendarEvent (
    "recid" serial primary key,
    "calendareventtypeid" integer,
    "calendarid" integer,
    "calendarroomid" integer,
    "calendarroomother" text,
    "customerid" integer,
    "datesaved" timestamp,
    "dateupdated" timestamp,
    "emailremindermin" integer,
    "end" timestamp,
    "isemailreminder" smallint default 0,
    "recurrenceparentid" integer,
    "recurrencerule" text,
    "start" timestamp,
    "subject" text,
    "useridsaved" integer,
    "useridupdated" integer,
    "users" text
);

create table pal_CalendarEventType (
    "recid" serial primary key,
    "colour" text,
    "name" text,
    "isactive" smallint default 0
);

create table pal_CalendarRoom (
    "recid" serial primary key,
    "calendareventtypes" text,
    "isactive" smallint default 0,
    "name" text,
    "sequence" integer
);

create table pal_CalendarUser (
    "recid" serial primary key,
    "calendarid" integer,
    "isviewonly" smallint default 0,
    "userid" integer
);

create table pal_Canvas (
    "recid" serial primary key,
    "display" text,
    "externalpath" text,
    "hidenavigation" smallint default 0,
    "isaccessible" smallint default 0,
    "iscomposite" smallint default 0,
    "isdefaulttoform" smallint default 0,
    "isexternal" smallint default 0,
    "ispanelshown" smallint default 0,
    "name" text,
    "seodescription" text,
    "seokeywords" text,
    "seotitle" text,
    "isactive" smallint default 0,
    "isrightaligned" smallint default 0,
    "issecurelandingpage" smallint default 0,
    "isvisible" smallint default 0,
    "isvisiblefooter" smallint default 0,
    "parentid" integer,
    "sequence" integer
);

create table pal_CanvasMetaData (
    "recid" serial primary key,
    "canvasid" integer,
    "entityid" integer,
    "moduleid" integer,
    "isactive" smallint default 0,
    "sequence" integer
);

create table pal_Composite (
    "recid" serial primary key,
    "name" text,
    "canvasid" integer,
    "composite" text
);

create table pal_Content (
    "recid" serial primary key,
    "contenthtml" text,
    "title" text,
    "isactive" smallint default 0,
    "sequence" integer
);

create table pal_Exceptions (
    "recid" serial primary key,
    "exception" text,
    "source" text,
    "method" text,
    "userid" integer,
    "datesaved" timestamp
);

create table pal_Module (
    "recid" serial primary key,
    "control" text,
    "isactive" smallint default 0,
    "module" text,
    "objectname" text,
    "ispicklist" smallint default 0,
    "issurfacefield" smallint default 0,
    "valuefield" text,
    "displayfield" text
);

create table pal_Note (
    "recid" serial primary key,
    "caption" text,
    "datesaved" timestamp,
    "entityid" integer,
    "isactive" smallint default 0,
    "moduleid" integer,
    "title" text,
    "typeid" integer,
    "useridsaved" integer
);

create table pal_Promotion (
    "recid" serial primary key,
    "caption" text,
    "layouttypeid" integer,
    "enddate" timestamp,
    "isactive" smallint default 0,
    "startdate" timestamp
);

create table pal_PromotionFile (
    "recid" serial primary key,
    "path" text,
    "filename" text,
    "isactive" smallint default 0,
    "promotionid" integer
);

create table pal_Setup (
    "recid" serial primary key,
    "code" text,
    "communicationemail" text,
    "customer" text,
    "emailsubjectcreditnote" text,
    "emailsubjectinvoice" text,
    "emailsubjectquote" text,
    "emailsubjectreceipt" text,
    "emailsubjectstatement" text,
    "iswebsite" smallint default 0,
    "licencekey" text,
    "logouploaded" text,
    "salecrnnextnum" integer,
    "saleinvnextnum" integer,
    "saleqtenextnum" integer,
    "salerctnextnum" integer,
    "salecrnprefix" text,
    "saleinvprefix" text,
    "saleqteprefix" text,
    "salerctprefix" text,
    "salecrnnumlength" integer,
    "saleinvnumlength" integer,
    "saleqtenumlength" integer,
    "salerctnumlength" integer,
    "securepath" text,
    "sendingemailname" text,
    "theme" text,
    "tradingas" text,
    "vatrate" numeric(18,2),
    "vatregistered" smallint default 0,
    "isactive" smallint default 0
);

create table pal_Subscriber (
    "recid" serial primary key,
    "email" text,
    "isactive" smallint default 0,
    "name" text
);

create table pal_SubscriberSMS (
    "recid" serial primary key,
    "isactive" smallint default 0,
    "mobile" text,
    "name" text
);

create table pal_Template (
    "recid" serial primary key,
    "templatecontent" text,
    "templatename" text,
    "templatetypeid" integer
);

create table pal_User (
    "recid" serial primary key,
    "cookieid" text,
    "customercode" text,
    "datecreated" timestamp,
    "dateloggedon" timestamp,
    "dateupdated" timestamp,
    "email" text,
    "isactive" smallint default 0,
    "isreset" smallint default 0,
    "issetup" smallint default 0,
    "istermsaccepted" smallint default 0,
    "name" text,
    "password" text,
    "resetcode" text,
    "surname" text,
    "tel" text,
    "usertype" integer
);

create table pal_MedicalAdministrator (
    "recid" serial primary key,
    "administratorname" text,
    "dateadded" timestamp,
    "dateupdated" timestamp,
    "medschemename" text,
    "msdestinationcode" text,
    "msenddate" timestamp,
    "msmsvallowed" smallint default 0,
    "msqedicode" text,
    "msreversalallowed" smallint default 0,
    "splitmodifiers" smallint default 0
);

create table pal_MedicalCondition (
    "recid" serial primary key,
    "condition" text,
    "conditiontype" integer,
    "isactive" smallint default 0,
    "sequence" integer
);

create table pal_MedicalDoctor (
    "recid" serial primary key,
    "bhfregno" text,
    "hpcsaregno" text,
    "name" text,
    "surname" text
);

create table pal_MedicalICD10 (
    "recid" serial primary key,
    "icddescription" text,
    "icdcode" text
);

create table pal_MedicalPatientHistory (
    "recid" serial primary key,
    "drugstaken" text,
    "familyconditions" text,
    "familytreated" text,
    "generalsymptoms" text,
    "hereditaryconditions" text,
    "pastcurrentconditions" text,
    "seriousconditions" text,
    "socialconditions" text,
    "specifiedconditions" text,
    "surfaceitemid" integer
);

create table pal_MedicalPractice (
    "recid" serial primary key,
    "accountno" text,
    "accounttype" text,
    "bank" text,
    "branch" text,
    "branchcode" text,
    "description" text,
    "email" text,
    "fax" text,
    "hpcsano" text,
    "incnum" text,
    "mobile" text,
    "name" text,
    "postal1" text,
    "postal2" text,
    "postal3" text,
    "postalcode" text,
    "practiceno" text,
    "qualifications" text,
    "tel" text,
    "vatnum" text
);

create table pal_MedicalProcedure (
    "recid" serial primary key,
    "additionaldescription" smallint default 0,
    "additionaldescriptionoptions" text,
    "claimactive" smallint default 0,
    "code" text,
    "codetype" integer,
    "comments" text,
    "consumablecode" text,
    "description" text,
    "icd1" text,
    "icd2" text,
    "icd3" text,
    "icd4" text,
    "modifier" numeric(18,2),
    "nappi" text,
    "nappisuffix" text,
    "nonsurgical" smallint default 0,
    "stocktype" integer
);

create table pal_MedicalScheme (
    "recid" serial primary key,
    "msdestinationcode" text,
    "name" text,
    "code" text
);

create table pal_MedicalSymptom (
    "recid" serial primary key,
    "isactive" smallint default 0,
    "symptom" text,
    "symptomtype" integer
);

create table pal_MedicalSymptomType (
    "recid" serial primary key,
    "symptomtype" text
);

create table pal_PlaceOfService (
    "recid" serial primary key,
    "ratetype" text,
    "indicator" text,
    "isactive" smallint default 0
);

create table pal_TariffPlan (
    "recid" serial primary key,
    "code" text,
    "name" text
);

create table pal_TariffRate (
    "recid" serial primary key,
    "plancode" text,
    "procedurecode" text,
    "rate" numeric(18,2)
);

create table pal_MSClaim (
    "recid" serial primary key,
    "address1" text,
    "address2" text,
    "cardswipeind" smallint default 0,
    "claimcopaymentamount" numeric(18,2),
    "claimdeductablelevyamount" numeric(18,2),
    "claimdiscountamount" numeric(18,2),
    "claimgrossamount" numeric(18,2),
    "claimlogid" integer,
    "claimmedicalfundliableamount" numeric(18,2),
    "claimmmapsurcharge" numeric(18,2),
    "claimnetamount" numeric(18,2),
    "claimpatientliableamount" numeric(18,2),
    "claimrefno" text,
    "coidind" text,
    "coidrefno" text,
    "dateofinjury" timestamp,
    "dependantcode" text,
    "employeeno" text,
    "employername" text,
    "employerregno" text,
    "inouthospitalind" text,
    "medschemeauthno" text,
    "medschemeclaimoption" text,
    "medschemename" text,
    "medschemeplanname" text,
    "medschemeplanno" text,
    "medschemeregno" text,
    "medschemeregtype" text,
    "memberaccountno" text,
    "membercellphone" text,
    "memberfullnames" text,
    "memberidnumber" text,
    "memberinitials" text,
    "memberreimbursementamount" numeric(18,2),
    "membershipnumber" text,
    "membersurname" text,
    "membertitle" text,
    "msdestinationcode" text,
    "patientaccountno" text,
    "patientdob" timestamp,
    "patientfullname" text,
    "patientgender" text,
    "patientheight" integer,
    "patientidnumber" text,
    "patientinitials" text,
    "patientrelationcode" text,
    "patientsurname" text,
    "patientweight" integer,
    "postalcode" text,
    "recalldate" timestamp,
    "receiptno" text,
    "totalclaimedamount" numeric(18,2),
    "town" text
);

create table pal_MSClaimDiagnosis (
    "recid" serial primary key,
    "diagnosiscode" text,
    "diagnosiscodetype" text,
    "diagnosisdescription" text,
    "doctortypecode" text,
    "extendeddiagnosis" text,
    "treatmentid" integer
);

create table pal_MSClaimDoctor (
    "recid" serial primary key,
    "claimid" integer,
    "designatedserviceproviderind" smallint default 0,
    "dispensingdoclicenseno" text,
    "doctorcmsregno" text,
    "doctorcmstypeind" text,
    "doctorname" text,
    "doctorpcnsnumber" text,
    "doctortrackingno" text,
    "doctortypecode" text,
    "treatmentid" integer
);

create table pal_MSClaimModifier (
    "recid" serial primary key,
    "modifiercode" text,
    "modifiertype" text,
    "treatmentid" integer
);

create table pal_MSClaimResponse (
    "recid" serial primary key,
    "authamounttoprovider" numeric(18,2),
    "authorizationno" text,
    "claimcopaymentamount" numeric(18,2),
    "claimdeductablelevyamount" numeric(18,2),
    "claimdiscountamount" numeric(18,2),
    "claimgrossamount" numeric(18,2),
    "claimlogid" integer,
    "claimmedicalfundliableamount" numeric(18,2),
    "claimmmapsurcharge" numeric(18,2),
    "claimnetamount" numeric(18,2),
    "claimoverchargeamount" numeric(18,2),
    "claimpatientliableamount" numeric(18,2),
    "claimrefno" text,
    "confirmationno" text,
    "dependantcode" text,
    "inouthospitalind" text,
    "medschemename" text,
    "medschemeregno" text,
    "memberaccountno" text,
    "memberfullname" text,
    "memberreimbursementamount" numeric(18,2),
    "membershipno" text,
    "membersurname" text,
    "msdeliverytypeind" text,
    "msdestinationcode" text,
    "msdestinationcontactno" text,
    "patientaccountno" text,
    "patientdob" timestamp,
    "patientfullname" text,
    "patientidnumber" text,
    "patientinitials" text,
    "patientsurname" text,
    "respondingparty" text,
    "responselevelind" text,
    "responseresultcode" text,
    "totalclaimedamount" numeric(18,2)
);

create table pal_MSClaimResponseComment (
    "recid" serial primary key,
    "claimresponseid" integer,
    "comment" text,
    "responsetreatmentid" integer
);

create table pal_MSClaimResponseLine (
    "recid" serial primary key,
    "code" text,
    "description" text,
    "responsetreatmentid" integer
);

create table pal_MSClaimResponseTreatment (
    "recid" serial primary key,
    "authamounttoprovider" numeric(18,2),
    "authorizationno" text,
    "benefittypeind" text,
    "calloutfee" numeric(18,2),
    "claimlineno" text,
    "claimreftrackingno" text,
    "claimresponseid" integer,
    "code" text,
    "containerfee" numeric(18,2),
    "contractfee" numeric(18,2),
    "copyfee" numeric(18,2),
    "deliveryfee" numeric(18,2),
    "description" text,
    "discountamount" numeric(18,2),
    "dispensingfee" numeric(18,2),
    "excesstimefee" numeric(18,2),
    "invoiceno" text,
    "labrefno" text,
    "medicalfundliableamount" numeric(18,2),
    "memberreimbursementamount" numeric(18,2),
    "mmapsurcharge" numeric(18,2),
    "msdeliverytypeind" text,
    "nappicode" text,
    "overchargedamount" numeric(18,2),
    "patientcopaymentamount" numeric(18,2),
    "patientlevyamount" numeric(18,2),
    "patientliableamount" numeric(18,2),
    "qty" numeric(18,2),
    "respondingparty" text,
    "responseresultcode" text,
    "treatmentclaimedamount" numeric(18,2),
    "treatmentenddate" timestamp,
    "treatmentgrossamount" numeric(18,2),
    "treatmentnetamount" numeric(18,2),
    "treatmentstartdate" timestamp,
    "treatmenttypeind" text
);

create table pal_MSClaimTreatment (
    "recid" serial primary key,
    "authorizationno" text,
    "benefittypeind" text,
    "calloutfee" numeric(18,2),
    "claimid" integer,
    "claimlineno" text,
    "code" text,
    "codetype" text,
    "containerfee" numeric(18,2),
    "contractfee" numeric(18,2),
    "copyfee" numeric(18,2),
    "deliveryfee" numeric(18,2),
    "description" text,
    "discountamount" numeric(18,2),
    "dispensingfee" numeric(18,2),
    "excesstimefee" numeric(18,2),
    "hospitaltarifftype" text,
    "invoiceno" text,
    "labname" text,
    "labpcns" text,
    "labrefno" text,
    "medicalfundliableamount" numeric(18,2),
    "memberreimbursementamount" numeric(18,2),
    "mmapsurcharge" numeric(18,2),
    "modifiertype" text,
    "nappicode" text,
    "originalclaimdate" timestamp,
    "originalclaimno" text,
    "patientcopaymentamount" numeric(18,2),
    "patientlevyamount" numeric(18,2),
    "patientliableamount" numeric(18,2),
    "placeofservicecode" text,
    "qty" text,
    "qtytypeind" text,
    "registeredpmb" smallint default 0,
    "resubmitreasoncode" text,
    "scriptwrittendate" timestamp,
    "traiffind" text,
    "treatmentclaimedamount" numeric(18,2),
    "treatmentenddate" timestamp,
    "treatmentgrossamount" numeric(18,2),
    "treatmentnetamount" numeric(18,2),
    "treatmentno" integer,
    "treatmentstartdate" timestamp,
    "treatmenttypeind" text
);

create table pal_MSFetchResponseLog (
    "recid" serial primary key,
    "feedbacktype" text,
    "feedbackversion" text,
    "filedate" text,
    "filename" text,
    "morefiles" text,
    "originaldatasetid" text,
    "originalswref" text,
    "originaluserref" text,
    "responsepayloadid" integer,
    "status" text
);

create table pal_MSLog (
    "recid" serial primary key,
    "operationtype" integer,
    "request" text,
    "requestdate" timestamp,
    "response" text,
    "responsedate" timestamp,
    "retry" text,
    "roundtripelapsed" integer,
    "status" text,
    "swref" text
);

create table pal_MSMsv (
    "recid" serial primary key,
    "cardswipeind" smallint default 0,
    "memberaccountno" text,
    "memberfullnames" text,
    "memberidnumber" text,
    "memberinitials" text,
    "membershipnumber" text,
    "membersurname" text,
    "membertitle" text,
    "msdestinationcode" text,
    "msvlevel" integer,
    "msvlogid" integer
);

create table pal_MSMsvPatient (
    "recid" serial primary key,
    "dependantcode" text,
    "msvid" integer,
    "patientdob" timestamp,
    "patientfullname" text,
    "patientgender" text,
    "patientidnumber" text,
    "patientinitials" text,
    "patientrelationcode" text,
    "patientsurname" text
);

create table pal_MSMsvResponse (
    "recid" serial primary key,
    "address1" text,
    "address2" text,
    "medschemecontactno" text,
    "medschemename" text,
    "medschemeplanname" text,
    "medschemeplanrefno" text,
    "medschemeregno" text,
    "medschemeregtypeind" text,
    "memberaccountno" text,
    "memberfullnames" text,
    "memberidnumber" text,
    "membershipnumber" text,
    "membersurname" text,
    "mobileno" text,
    "msdestinationcode" text,
    "msvlevel" integer,
    "msvlogid" integer,
    "postalcode" text,
    "town" text
);

create table pal_MSMsvResponseLine (
    "recid" serial primary key,
    "msvresponseid" integer
);

create table pal_MSMsvResponsePatient (
    "recid" serial primary key,
    "dependantcode" text,
    "medschemeeffectivedate" timestamp,
    "medschemestatus" text,
    "medschemeterminationdate" timestamp,
    "msvresponseid" integer,
    "patientdob" timestamp,
    "patientfullname" text,
    "patientgender" text,
    "patientidnumber" text,
    "patientinitials" text,
    "patientsurname" text
);

create table pal_MSSetup (
    "recid" serial primary key,
    "bpname" text,
    "bppcns" text,
    "package" text,
    "passwd" text,
    "softwarename" text,
    "user" text
);

create table pal_Account (
    "recid" serial primary key,
    "amount" numeric(18,2),
    "authorisationno" text,
    "birthdate" timestamp,
    "claimdate" timestamp,
    "claimnumber" integer,
    "claimsent" smallint default 0,
    "consumablecode" text,
    "dateofservice" timestamp,
    "doctorno" text,
    "email" text,
    "externalcause" text,
    "gender" text,
    "icd1" text,
    "icd2" text,
    "icd3" text,
    "icd4" text,
    "icd5" text,
    "idnumber" text,
    "initials" text,
    "invoiceno" text,
    "ioddate" timestamp,
    "iodemployeeno" text,
    "iodemployername" text,
    "iodemployerregno" text,
    "iodrefno" text,
    "isiod" smallint default 0,
    "liablemed" numeric(18,2),
    "liablepat" numeric(18,2),
    "medaidname" text,
    "medaidnumber" text,
    "medcode" text,
    "modifier1" text,
    "modifier2" text,
    "modifier3" text,
    "modifier4" text,
    "name" text,
    "patientcode" text,
    "patientinitials" text,
    "patientname" text,
    "patientnumber" integer,
    "patientsurname" text,
    "patienttitle" text,
    "placeofservice" text,
    "postaladdress" text,
    "procedurecode" text,
    "proceduredescription" text,
    "procedurenappi" text,
    "proceduretype" text,
    "qty" text,
    "referringdocno" text,
    "referringdoctor" text,
    "surfaceitemid" integer,
    "surname" text,
    "title" text,
    "userid" integer,
    "claimsend" smallint default 0,
    "isvisible" smallint default 0,
    "sequence" integer
);

create table pal_PaymentType (
    "recid" serial primary key,
    "paymenttype" text,
    "paymentcode" text,
    "transactiontypeid" integer
);

create table pal_Sales (
    "recid" serial primary key,
    "accountno" text,
    "allocated" numeric(18,2),
    "allocatedreference" text,
    "amount" numeric(18,2),
    "datedue" timestamp,
    "dateofcapture" timestamp,
    "dateofservice" timestamp,
    "email" text,
    "emailcc" text,
    "emailsent" smallint default 0,
    "initials" text,
    "invoiceno" integer,
    "isdraft" smallint default 0,
    "isvisible" smallint default 0,
    "itemcode" text,
    "itemdescription" text,
    "itemtype" text,
    "name" text,
    "postaladdress" text,
    "qty" numeric(18,2),
    "receiptno" integer,
    "reference" text,
    "runningbal" numeric(18,2),
    "sequence" integer,
    "statusid" integer,
    "surfaceitemid" integer,
    "surname" text,
    "title" text,
    "unitfee" numeric(18,2),
    "updatedate" timestamp,
    "updateuserid" integer,
    "userid" integer,
    "vatnum" text,
    "vatrate" numeric(18,2)
);

create table pal_SalesExtraNote (
    "recid" serial primary key,
    "datesaved" timestamp,
    "note" text,
    "number" integer,
    "type" integer
);

create table pal_SalesItem (
    "recid" serial primary key,
    "buypriceexcl" numeric(18,2),
    "code" text,
    "comments" text,
    "description" text,
    "isactive" smallint default 0,
    "isdeleted" smallint default 0,
    "itemtype" integer,
    "sellpriceexcl" numeric(18,2),
    "sellpriceincl" numeric(18,2),
    "unitmeasure" text
);

create table pal_SalesItemType (
    "recid" serial primary key,
    "isactive" smallint default 0,
    "itemtype" text
);

create table pal_Gallery (
    "recid" serial primary key,
    "filename" text,
    "picturetypeid" integer,
    "isactive" smallint default 0,
    "title" text
);

create table pal_Order (
    "recid" serial primary key,
    "datesent" timestamp,
    "orderref" text,
    "ordersent" smallint default 0,
    "ordertotal" numeric(18,2),
    "userid" integer
);

create table pal_OrderItems (
    "recid" serial primary key,
    "orderid" integer,
    "productid" integer,
    "qty" integer,
    "unitprice" numeric(18,2)
);

create table pal_PictureType (
    "recid" serial primary key,
    "type" text
);

create table pal_Product (
    "recid" serial primary key,
    "productcategoryid" integer,
    "name" text,
    "description" text,
    "filename" text,
    "price" numeric(18,2),
    "isactive" smallint default 0,
    "isfeatured" smallint default 0
);

create table pal_ProductCategory (
    "recid" serial primary key,
    "category" text,
    "name" text,
    "isactive" smallint default 0,
    "parentid" integer,
    "sequence" integer
);

create table pal_Surface (
    "recid" serial primary key,
    "datecreated" timestamp,
    "isactive" smallint default 0,
    "iscomparable" smallint default 0,
    "isdefaulttoform" smallint default 0,
    "ismodal" smallint default 0,
    "ispublished" smallint default 0,
    "iswizzard" smallint default 0,
    "linkuser" smallint default 0,
    "name" text,
    "surface" text
);

create table pal_SurfaceAction (
    "recid" serial primary key,
    "action" text,
    "actiontype" integer,
    "isactive" smallint default 0
);

create table pal_SurfaceActionType (
    "recid" serial primary key,
    "actiontype" text,
    "isactive" smallint default 0
);

create table pal_SurfaceDateType (
    "recid" serial primary key,
    "surfacedatetype" text,
    "isactive" smallint default 0
);

create table pal_SurfaceField (
    "recid" serial primary key,
    "action" integer,
    "actionsource" integer,
    "actiontype" integer,
    "alternateview" smallint default 0,
    "contentid" integer,
    "controlledvalue" text,
    "controltext" text,
    "defaulttocurrent" smallint default 0,
    "isactive" smallint default 0,
    "isautopostback" smallint default 0,
    "iscomparable" smallint default 0,
    "iscontrolled" smallint default 0,
    "isfilter" smallint default 0,
    "isgrid" smallint default 0,
    "ishidden" smallint default 0,
    "ishiddenfromview" smallint default 0,
    "ishiddenfromwizzard" smallint default 0,
    "isreadonly" smallint default 0,
    "isunique" smallint default 0,
    "length" integer,
    "lookupcategory" integer,
    "parentid" integer,
    "placeholder" text,
    "relationalfields" text,
    "relationalobject" text,
    "relationalsurface" text,
    "required" smallint default 0,
    "sequence" integer,
    "surfacedatetypeid" integer,
    "surfacefielddisplay" text,
    "surfacefieldname" text,
    "surfacefieldtypeid" integer,
    "surfaceid" integer
);

create table pal_SurfaceFieldData (
    "recid" serial primary key,
    "surfacefieldid" integer,
    "surfacefieldlookupid" integer,
    "surfacefieldvaluebool" smallint default 0,
    "surfacefieldvaluechar" text,
    "surfacefieldvaluedate" timestamp,
    "surfacefieldvaluedecimal" numeric(18,2),
    "surfacefieldvaluenum" integer,
    "surfaceid" integer,
    "surfaceitemid" integer
);

create table pal_SurfaceFieldType (
    "recid" serial primary key,
    "surfacefieldtype" text,
    "isactive" smallint default 0
);

create table pal_SurfaceGridOptions (
    "recid" serial primary key,
    "istabbed" smallint default 0,
    "surfacegridedittypeid" integer,
    "surfaceid" integer
);

create table pal_SurfaceItem (
    "recid" serial primary key,
    "createdby" integer,
    "datecreated" timestamp,
    "dateupdated" timestamp,
    "isactive" smallint default 0,
    "isdeleted" smallint default 0,
    "iswizardcompleted" smallint default 0,
    "lasttabcompleted" integer,
    "surfaceid" integer,
    "updatedby" integer,
    "userlink" integer
);

create table pal_SurfaceLookup (
    "recid" serial primary key,
    "categoryid" integer,
    "display" text,
    "wantsreason" smallint default 0
);

create table pal_SurfaceLookupCategory (
    "recid" serial primary key,
    "isactive" smallint default 0,
    "lookupcategory" text
);

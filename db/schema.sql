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

-- ---- calendar ----
-- The calendars a user may open (controls/module/calendar.ascx fills its calendar list with them):
-- every active calendar that is not restricted, and each restricted one whose access list
-- (pal_CalendarUser) holds the user or that the user created; by sequence, then name.
create or replace function sp_CalendarAccess(userId integer)
returns setof pal_Calendar as $$
    select c.*
    from pal_Calendar c
    where coalesce(c.isActive, 0) = 1
      and (coalesce(c.isAccessRestricted, 0) = 0
           or c.userIdSaved = sp_CalendarAccess.userId
           or exists (select 1 from pal_CalendarUser u
                      where u.calendarId = c.recId and u.userId = sp_CalendarAccess.userId))
    order by c.sequence, c.name;
$$ language sql stable;

-- ---- debtors ----
-- Debtors: the views and functions behind the debtors reports (controls/module/debtorsReports.ascx)
-- and the statements of framework_library/xDebtors.cs.
--
-- The debtors ledger is pal_Account: one row a transaction line of a patient's account (oAccount),
-- grouped by patientNumber. Its columns are read as follows:
--   procedureType  the transaction type, the codes of pal_Sales.itemType: TI tax invoice, DN debit note,
--                  CN credit note, PM receipt (payment), PR payment reversal; any other code is an adjustment.
--   invoiceNo      the number of the document the line belongs to (invoice, note or receipt number).
--   dateOfService  the transaction date; amount the signed amount incl. VAT (invoices and debit notes
--                  positive, credit notes and receipts negative, a reversal positive), so the balance of
--                  an account is the plain sum of its lines.
--   liableMed / liablePat  the medical scheme's and the patient's part of an invoice line.
--   modifier1 0008 or 0009 marks an assistant's fee line; modifier2 is then the assistant's practice
--                  number and modifier3 the assistant's name (as MediSwitch.cs sends them).
--   procedureDescription on a receipt line: the payment method.
-- VAT: the amounts include VAT at pal_Setup.vatRate (a percentage) when pal_Setup.vatRegistered is set.
--
-- Payments are matched to what is owed the way a balance-forward account is settled: the credits of
-- an account (receipts, credit notes) pay its debit documents (invoices, debit notes, reversals) oldest
-- first. A debit document's part that is still unpaid is an open item; open items are aged by their date
-- into 0-29 days (Current), 30-59 (d30), 60-89 (d60), 90-119 (d90) and 120 days and more (d120).

-- The VAT rate in force (0 when the practice is not registered for VAT).
create or replace function debtors_vat_rate()
returns numeric as $$
    select coalesce((select case when coalesce(s.vatRegistered, 0) = 1 then coalesce(s.vatRate, 0) else 0 end
                     from pal_Setup s
                     order by coalesce(s.isActive, 0) desc, s.recId
                     limit 1), 0);
$$ language sql stable;

-- The VAT part of an amount that includes VAT at the given rate.
create or replace function debtors_vat_of(amount numeric, rate numeric)
returns numeric as $$
    select case when rate > 0 then round(amount * rate / (100 + rate), 2) else 0 end;
$$ language sql immutable;

-- Who an account is: its patient and the main member who pays it, from the newest invoice line of
-- the patient (the newest line of any kind when there is no invoice).
create or replace view v_DebtorsPatient as
select distinct on (coalesce(a.patientNumber, 0))
       coalesce(a.patientNumber, 0) as patientNumber,
       coalesce(a.surfaceItemId, 0) as surfaceItemId,
       coalesce(nullif(a.surname, ''), a.patientSurname, '') as surname,
       coalesce(nullif(a.name, ''), a.patientName, '') as name,
       trim(coalesce(a.title, '') || ' ' || coalesce(a.initials, '') || ' ' || coalesce(a.surname, '')) as mainMember,
       trim(coalesce(a.patientName, '') || ' ' || coalesce(a.patientSurname, '')) as patient,
       coalesce(a.medAidName, '') as medicalAid,
       coalesce(a.medAidNumber, '') as medicalAidNo,
       coalesce(a.email, '') as email
from pal_Account a
order by coalesce(a.patientNumber, 0),
         (upper(coalesce(a.procedureType, '')) = 'TI') desc,
         a.dateOfService desc nulls last, a.sequence desc nulls last, a.recId desc;

-- The documents of the ledger: the lines of one document (type + number) of a patient added up. A line
-- without a document number stands alone.
create or replace view v_DebtorsDocument as
select coalesce(a.patientNumber, 0) as patientNumber,
       upper(coalesce(a.procedureType, '')) as transactionType,
       coalesce(nullif(a.invoiceNo, ''), '#' || a.recId) as documentKey,
       coalesce(a.invoiceNo, '') as documentNo,
       min(a.dateOfService) as documentDate,
       min(a.recId) as firstRecId,
       sum(coalesce(a.amount, 0)) as amount,
       sum(coalesce(a.liableMed, 0)) as liableMed,
       sum(coalesce(a.liablePat, 0)) as liablePat,
       sum(case when coalesce(a.modifier1, '') in ('0008', '0009') then coalesce(a.amount, 0) else 0 end) as assistantFee,
       max(coalesce(a.procedureDescription, '')) filter (where upper(coalesce(a.procedureType, '')) in ('PM', 'PR')) as paymentMethod
from pal_Account a
group by coalesce(a.patientNumber, 0), upper(coalesce(a.procedureType, '')),
         coalesce(nullif(a.invoiceNo, ''), '#' || a.recId), coalesce(a.invoiceNo, '');

-- Each debit document dated on or before ageDate with the part of it the credits up to that date have
-- not paid (outstanding) and its age in days at ageDate.
create or replace function debtors_open_items(ageDate timestamp)
returns table (patientNumber integer, transactionType text, documentKey text, documentNo text, documentDate timestamp,
               amount numeric, outstanding numeric, liableMed numeric, liablePat numeric,
               assistantFee numeric, days integer) as $$
    with d as (
        select * from v_DebtorsDocument x where x.documentDate < (ageDate::date + 1)
    ),
    credit as (
        select x.patientNumber, -sum(x.amount) as total from d x where x.amount < 0 group by x.patientNumber
    ),
    debit as (
        select x.*, sum(x.amount) over (partition by x.patientNumber order by x.documentDate, x.firstRecId
                                        rows between unbounded preceding and current row) as cumulative
        from d x where x.amount > 0
    )
    select b.patientNumber, b.transactionType, b.documentKey, b.documentNo, b.documentDate, b.amount,
           greatest(0, least(b.amount, b.cumulative - coalesce(c.total, 0))),
           b.liableMed, b.liablePat, b.assistantFee,
           (ageDate::date - b.documentDate::date)
    from debit b left join credit c on c.patientNumber = b.patientNumber;
$$ language sql stable;

-- The age analysis of every account at ageDate: what was invoiced and paid up to then, the balance (Due),
-- the open items by age, the part of them the scheme (LiableS) and the patient (LiableP) owe, and the
-- credits that no debit was left to take (Unallocated).
create or replace function debtors_age_analysis(ageDate timestamp)
returns table ("PatientNum" integer, "Surname" text, "Name" text, "MainMember" text, "Patient" text,
               "MedicalAid" text, "MedicalAidNo" text, "Email" text,
               "LiableP" numeric, "LiableS" numeric, "Unallocated" numeric,
               "Invoiced" numeric, "Paid" numeric, "Due" numeric,
               "Current" numeric, "d30" numeric, "d60" numeric, "d90" numeric, "d120" numeric) as $$
    with d as (
        select * from v_DebtorsDocument x where x.documentDate < (ageDate::date + 1)
    ),
    totals as (
        select x.patientNumber,
               sum(case when x.transactionType in ('PM', 'PR') then 0 else x.amount end) as invoiced,
               -sum(case when x.transactionType in ('PM', 'PR') then x.amount else 0 end) as paid,
               sum(x.amount) as due,
               greatest(0, -sum(x.amount)) as unallocated
        from d x group by x.patientNumber
    ),
    items as (
        select i.patientNumber,
               sum(case when i.liableMed + i.liablePat > 0
                        then round(i.outstanding * i.liableMed / (i.liableMed + i.liablePat), 2) else 0 end) as liableS,
               sum(i.outstanding) as outstanding,
               sum(case when i.days < 30 then i.outstanding else 0 end) as d0,
               sum(case when i.days >= 30 and i.days < 60 then i.outstanding else 0 end) as d30,
               sum(case when i.days >= 60 and i.days < 90 then i.outstanding else 0 end) as d60,
               sum(case when i.days >= 90 and i.days < 120 then i.outstanding else 0 end) as d90,
               sum(case when i.days >= 120 then i.outstanding else 0 end) as d120
        from debtors_open_items(ageDate) i group by i.patientNumber
    )
    select t.patientNumber, coalesce(p.surname, ''), coalesce(p.name, ''), coalesce(p.mainMember, ''),
           coalesce(p.patient, ''), coalesce(p.medicalAid, ''), coalesce(p.medicalAidNo, ''), coalesce(p.email, ''),
           coalesce(i.outstanding, 0) - coalesce(i.liableS, 0), coalesce(i.liableS, 0), t.unallocated,
           t.invoiced, t.paid, t.due,
           coalesce(i.d0, 0), coalesce(i.d30, 0), coalesce(i.d60, 0), coalesce(i.d90, 0), coalesce(i.d120, 0)
    from totals t
    left join items i on i.patientNumber = t.patientNumber
    left join v_DebtorsPatient p on p.patientNumber = t.patientNumber
    order by coalesce(p.surname, ''), coalesce(p.name, ''), t.patientNumber;
$$ language sql stable;

-- How each credit document (receipt, credit note) was spent on the debit documents of its account, oldest
-- first on both sides: one row per credit and debit pair with the amount of the credit the debit took.
create or replace view v_DebtorsAllocation as
with debit as (
    select x.*, sum(x.amount) over w - x.amount as upFrom, sum(x.amount) over w as upTo
    from v_DebtorsDocument x where x.amount > 0
    window w as (partition by x.patientNumber order by x.documentDate, x.firstRecId rows between unbounded preceding and current row)
),
credit as (
    select x.*, sum(-x.amount) over w + x.amount as upFrom, sum(-x.amount) over w as upTo
    from v_DebtorsDocument x where x.amount < 0
    window w as (partition by x.patientNumber order by x.documentDate, x.firstRecId rows between unbounded preceding and current row)
)
select c.patientNumber, c.transactionType as creditType, c.documentKey as creditKey,
       b.transactionType as debitType, b.documentKey as debitKey,
       least(c.upTo, b.upTo) - greatest(c.upFrom, b.upFrom) as allocated,
       case when b.amount > 0 then b.assistantFee / b.amount else 0 end as assistantShare
from credit c
join debit b on b.patientNumber = c.patientNumber
            and least(c.upTo, b.upTo) > greatest(c.upFrom, b.upFrom);

-- Listings: one row a document.
create or replace view v_InvoiceListing as
select x.documentNo as "InvoiceNumber", x.documentDate as "InvoiceDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       x.amount - x.assistantFee - debtors_vat_of(x.amount - x.assistantFee, debtors_vat_rate()) as "NettAmount",
       x.assistantFee as "AssistantFee",
       debtors_vat_of(x.amount - x.assistantFee, debtors_vat_rate()) as "VatAmount",
       x.amount as "TotalBilling"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'TI';

create or replace view v_ReceiptListing as
select x.documentNo as "ReceiptNumber", x.documentDate as "ReceiptDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       coalesce(x.paymentMethod, '') as "PaymentMethod",
       -x.amount as "TotalReceiptedAmount",
       coalesce((select round(sum(al.allocated * al.assistantShare), 2) from v_DebtorsAllocation al
                 where al.patientNumber = x.patientNumber and al.creditKey = x.documentKey
                   and al.creditType = x.transactionType), 0) as "AmountPaidToAssistantFee"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'PM';

create or replace view v_DebitListing as
select x.documentNo as "DebitNoteNumber", x.documentDate as "DebitNoteDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       x.amount - debtors_vat_of(x.amount, debtors_vat_rate()) as "NettAmount",
       debtors_vat_of(x.amount, debtors_vat_rate()) as "VatAmount",
       x.amount as "TotalDebitNoteAmount"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'DN';

-- Credit notes are listed as positive amounts (what was credited).
create or replace view v_CreditListing as
select x.documentNo as "CreditNoteNumber", x.documentDate as "CreditNoteDate", x.patientNumber as "PatientNumber",
       coalesce(p.patient, '') as "Patient", coalesce(p.mainMember, '') as "MainMember",
       coalesce(p.medicalAid, '') as "MedicalAid",
       -x.amount - debtors_vat_of(-x.amount, debtors_vat_rate()) as "NettAmount",
       debtors_vat_of(-x.amount, debtors_vat_rate()) as "VatAmount",
       -x.amount as "TotalCreditNoteAmount"
from v_DebtorsDocument x
left join v_DebtorsPatient p on p.patientNumber = x.patientNumber
where x.transactionType = 'CN';

-- The listings of the documents dated from dateFrom to dateTo (both days included).
create or replace function sp_InvoiceListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_InvoiceListing as $$
    select * from v_InvoiceListing v
    where v."InvoiceDate" >= dateFrom::date and v."InvoiceDate" < (dateTo::date + 1)
    order by v."InvoiceDate", v."InvoiceNumber";
$$ language sql stable;

create or replace function sp_ReceiptListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_ReceiptListing as $$
    select * from v_ReceiptListing v
    where v."ReceiptDate" >= dateFrom::date and v."ReceiptDate" < (dateTo::date + 1)
    order by v."ReceiptDate", v."ReceiptNumber";
$$ language sql stable;

create or replace function sp_DebitListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_DebitListing as $$
    select * from v_DebitListing v
    where v."DebitNoteDate" >= dateFrom::date and v."DebitNoteDate" < (dateTo::date + 1)
    order by v."DebitNoteDate", v."DebitNoteNumber";
$$ language sql stable;

create or replace function sp_CreditListingByDate(dateFrom timestamp, dateTo timestamp)
returns setof v_CreditListing as $$
    select * from v_CreditListing v
    where v."CreditNoteDate" >= dateFrom::date and v."CreditNoteDate" < (dateTo::date + 1)
    order by v."CreditNoteDate", v."CreditNoteNumber";
$$ language sql stable;

-- The recon of the ledger by fiscal period (a calendar month, 'yyyy-MM'): the balance of all accounts
-- at the start of the period, what each kind of document added or took off in it, and the balance at
-- its end (CalendarDate, dd/MM/yyyy). Receipts are net of reversals; Adjustments are lines of any other type.
create or replace function sp_ReconByFiscalPeriod()
returns table ("FiscalPeriod" text, "CalendarDate" text, "OpeningBalance" numeric,
               "Invoices" numeric, "DebitNotes" numeric, "CreditNotes" numeric, "Receipts" numeric,
               "Adjustments" numeric, "ClosingBalance" numeric) as $$
    with m as (
        select date_trunc('month', a.dateOfService) as period,
               sum(case when upper(coalesce(a.procedureType, '')) = 'TI' then coalesce(a.amount, 0) else 0 end) as invoices,
               sum(case when upper(coalesce(a.procedureType, '')) = 'DN' then coalesce(a.amount, 0) else 0 end) as debitNotes,
               -sum(case when upper(coalesce(a.procedureType, '')) = 'CN' then coalesce(a.amount, 0) else 0 end) as creditNotes,
               -sum(case when upper(coalesce(a.procedureType, '')) in ('PM', 'PR') then coalesce(a.amount, 0) else 0 end) as receipts,
               sum(case when upper(coalesce(a.procedureType, '')) in ('TI', 'DN', 'CN', 'PM', 'PR') then 0 else coalesce(a.amount, 0) end) as adjustments,
               sum(coalesce(a.amount, 0)) as movement
        from pal_Account a
        where a.dateOfService is not null
        group by date_trunc('month', a.dateOfService)
    )
    select to_char(m.period, 'YYYY-MM'),
           to_char(m.period + interval '1 month' - interval '1 day', 'DD/MM/YYYY'),
           coalesce(sum(m.movement) over w - m.movement, 0),
           m.invoices, m.debitNotes, m.creditNotes, m.receipts, m.adjustments,
           sum(m.movement) over w
    from m
    window w as (order by m.period rows between unbounded preceding and current row)
    order by m.period;
$$ language sql stable;

-- The assistant report: each invoice that carries an assistant's fee, per assistant, at now: what the
-- account still owes on the invoice (Due), the assistant's fee on it with and without VAT, and the part
-- of that fee the receipts paid on the invoice have brought in (PayableToAssistant: each receipt's share
-- of the invoice in the proportion of the fee to the invoice, as the receipt listing counts it).
create or replace function debtors_assisted_report()
returns table ("PatientNum" integer, "MainMember" text, "Patient" text, "MedicalAid" text,
               "InvoiceNo" text, "InvoiceDate" timestamp, "Assistant_Specialist" text, "AssistantPracticeNo" text,
               "InvoiceAmount" numeric, "Due" numeric, "DueToAssistantIncl" numeric, "VAT" numeric,
               "DueToAssistantExcl" numeric, "PayableToAssistant" numeric) as $$
    with fee as (
        select coalesce(a.patientNumber, 0) as patientNumber, coalesce(nullif(a.invoiceNo, ''), '#' || a.recId) as documentKey,
               coalesce(a.modifier3, '') as assistant, coalesce(a.modifier2, '') as practiceNo,
               sum(coalesce(a.amount, 0)) as fee
        from pal_Account a
        where upper(coalesce(a.procedureType, '')) = 'TI' and coalesce(a.modifier1, '') in ('0008', '0009')
        group by 1, 2, 3, 4
    ),
    received as (
        select al.patientNumber, al.debitKey, sum(al.allocated) as allocated
        from v_DebtorsAllocation al
        where al.creditType = 'PM' and al.debitType = 'TI'
        group by al.patientNumber, al.debitKey
    )
    select f.patientNumber, coalesce(p.mainMember, ''), coalesce(p.patient, ''), coalesce(p.medicalAid, ''),
           i.documentNo, i.documentDate, f.assistant, f.practiceNo,
           i.amount, i.outstanding, f.fee, debtors_vat_of(f.fee, debtors_vat_rate()),
           f.fee - debtors_vat_of(f.fee, debtors_vat_rate()),
           case when i.amount > 0 then round(f.fee * coalesce(r.allocated, 0) / i.amount, 2) else 0 end
    from fee f
    join debtors_open_items(now()::timestamp) i
         on i.transactionType = 'TI' and i.patientNumber = f.patientNumber and i.documentKey = f.documentKey
    left join received r on r.patientNumber = f.patientNumber and r.debitKey = f.documentKey
    left join v_DebtorsPatient p on p.patientNumber = f.patientNumber
    where f.fee > 0
    order by f.assistant, i.documentDate, i.documentNo;
$$ language sql stable;

-- The assistant report added up per assistant.
create or replace function sp_DebtorsAssistedReportSummary()
returns table ("Assistant_Specialist" text, "AssistantPracticeNo" text, "Invoices" bigint,
               "DueToAssistantIncl" numeric, "VAT" numeric, "DueToAssistantExcl" numeric,
               "PayableToAssistant" numeric) as $$
    select r."Assistant_Specialist", r."AssistantPracticeNo", count(*),
           sum(r."DueToAssistantIncl"), sum(r."VAT"), sum(r."DueToAssistantExcl"), sum(r."PayableToAssistant")
    from debtors_assisted_report() r
    group by r."Assistant_Specialist", r."AssistantPracticeNo"
    order by r."Assistant_Specialist", r."AssistantPracticeNo";
$$ language sql stable;

-- ---- sales ----
-- Sales (controls/module/sales.ascx, framework_business/xData.sales.cs, framework_library/xSales.cs).
-- pal_Sales holds one row a document line: quotes (itemType QT), tax invoices (TI) and credit notes
-- (CN) are numbered in invoiceNo, each type on its own; receipts (PM) and their reversals (PR) in
-- receiptNo. Amounts include VAT; receipts and credit notes are stored negative. allocated is the
-- part of a line settled by (or, for a receipt or credit note, placed on) other documents.

-- A document number as it is shown: the setup's prefix of the type, then the number padded with
-- zeros to the setup's length (TI: saleINVPrefix/saleINVNumLength, QT: saleQTE..., CN: saleCRN...,
-- PM and PR: saleRCT...). The setup row is read as jsonb, so a missing setting means no prefix
-- and no padding.
create or replace function sales_document_number(itemType text, num integer)
returns text as $$
    select coalesce(setup.j ->> (keys.k || 'prefix'), '')
        || lpad(num::text, greatest(coalesce(nullif(setup.j ->> (keys.k || 'numlength'), '')::integer, 0), length(num::text)), '0')
    from (select case sales_document_number.itemType when 'TI' then 'saleinv' when 'QT' then 'saleqte'
                 when 'CN' then 'salecrn' else 'salerct' end as k) keys
    left join (select to_jsonb(s) as j from pal_Setup s where coalesce(s.isActive, 0) = 1
               order by s.recId limit 1) setup on true;
$$ language sql stable;

-- The visible sales documents, one row a document (the lines of one type and number of one
-- contact), with the figures the sales list shows:
--   saleStatus  quotes: Draft, Pending, Accepted, Declined (statusId 3 and 4 of pNums.SalesSatus);
--               invoices: Draft, Paid (nothing due), Overdue (due date passed), Partially Paid, Unpaid;
--               receipts and credit notes: Draft, Unallocated, Partially Allocated, Allocated;
--               reversals: Reversed.
--   Quoted, Invoiced, Payments, CreditNotes  the document's total in its own column (receipts and
--               credit notes as positive amounts), 0 in the others; Received = Payments + CreditNotes.
--   Due         what is still open: invoices and quotes their total less what is allocated to them,
--               receipts and credit notes what of them is not yet allocated.
create or replace view v_SalesDocument as
select d.*,
    sales_document_number(d.itemType, case when d.itemType in ('PM', 'PR') then d.receiptNo else d.invoiceNo end) as itemNo,
    case
        when d.isDraft = 1 then 'Draft'
        when d.itemType = 'QT' then case d.statusId when 3 then 'Accepted' when 4 then 'Declined' else 'Pending' end
        when d.itemType = 'TI' then case
            when d.amount - d.allocated <= 0 then 'Paid'
            when d.dateDue > timestamp '1901-12-31' and d.dateDue < current_date then 'Overdue'
            when d.allocated > 0 then 'Partially Paid'
            else 'Unpaid' end
        when d.itemType in ('PM', 'CN') then case
            when d.allocated <= 0 then 'Unallocated'
            when d.allocated >= abs(d.amount) then 'Allocated'
            else 'Partially Allocated' end
        when d.itemType = 'PR' then 'Reversed'
        else '' end as saleStatus,
    case when d.itemType = 'QT' then d.amount else 0 end as Quoted,
    case when d.itemType = 'TI' then d.amount else 0 end as Invoiced,
    case when d.itemType = 'PM' then -d.amount else 0 end as Payments,
    case when d.itemType = 'CN' then -d.amount else 0 end as CreditNotes,
    case when d.itemType in ('PM', 'CN') then -d.amount else 0 end as Received,
    case when d.itemType in ('PM', 'CN') then -d.amount - d.allocated else d.amount - d.allocated end as Due,
    trim(both ' ' from concat_ws(' ', nullif(d.title, ''), nullif(d.name, ''), nullif(d.surname, ''))) as contactName
from (
    select min(l.recId) as recId,
        l.surfaceItemId, l.itemType, l.invoiceNo, l.receiptNo,
        coalesce(sum(l.amount), 0) as amount,
        coalesce(sum(l.allocated), 0) as allocated,
        count(*) as lineCount,
        min(l.dateOfService) as dateOfService,
        max(l.dateDue) as dateDue,
        min(l.dateOfCapture) as dateOfCapture,
        min(l.sequence) as sequence,
        coalesce(max(l.isDraft), 0) as isDraft,
        bool_or(coalesce(l.emailSent, 0) = 1) as emailSent,
        coalesce(max(l.statusId), 0) as statusId,
        max(l.vatRate) as vatRate,
        (array_agg(l.reference order by l.sequence, l.recId))[1] as reference,
        (array_agg(l.itemDescription order by l.sequence, l.recId))[1] as itemDescription,
        (array_agg(l.accountNo order by l.sequence, l.recId))[1] as accountNo,
        (array_agg(l.title order by l.sequence, l.recId))[1] as title,
        (array_agg(l.initials order by l.sequence, l.recId))[1] as initials,
        (array_agg(l.name order by l.sequence, l.recId))[1] as name,
        (array_agg(l.surname order by l.sequence, l.recId))[1] as surname,
        (array_agg(l.email order by l.sequence, l.recId))[1] as email,
        (array_agg(l.emailCC order by l.sequence, l.recId))[1] as emailCC,
        (array_agg(l.postalAddress order by l.sequence, l.recId))[1] as postalAddress,
        (array_agg(l.vatNum order by l.sequence, l.recId))[1] as vatNum,
        (array_agg(l.userId order by l.sequence, l.recId))[1] as userId
    from pal_Sales l
    where coalesce(l.isVisible, 0) = 1
    group by l.surfaceItemId, l.itemType, l.invoiceNo, l.receiptNo
) d;

-- The contact's final invoices that still have something due, for receipts and credit notes to be
-- allocated to (value invoiceNo, text Display). The text overload takes the id as the pages hold it
-- in a list value.
create or replace function sp_GetSalesInvoicesToAllocate(SurfaceItemID integer)
returns table (recId integer, itemType text, invoiceNo integer, amount numeric, allocated numeric, due numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select d.recId, d.itemType, d.invoiceNo, d.amount, d.allocated, d.Due, d.dateOfService, d.dateDue, d.reference, d.saleStatus,
        d.itemNo || ' - ' || to_char(d.dateOfService, 'DD/MM/YYYY') || ' - due ' || to_char(d.Due, 'FM999G999G999G990D00')
    from v_SalesDocument d
    where d.surfaceItemId = sp_GetSalesInvoicesToAllocate.SurfaceItemID
      and d.itemType = 'TI' and d.isDraft = 0 and d.Due > 0
    order by d.dateOfService, d.invoiceNo;
$$ language sql stable;

create or replace function sp_GetSalesInvoicesToAllocate(SurfaceItemID text)
returns table (recId integer, itemType text, invoiceNo integer, amount numeric, allocated numeric, due numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select * from sp_GetSalesInvoicesToAllocate(nullif(trim($1), '')::integer);
$$ language sql stable;

-- The contact's final quotes that are not declined (value quoteNo, text Display): with
-- includeAllocated 0 only those not yet turned into an invoice in full, with 1 all of them.
create or replace function sp_GetSalesQuotesToAllocate(SurfaceItemID integer, includeAllocated integer)
returns table (recId integer, itemType text, invoiceNo integer, quoteNo integer, amount numeric, allocated numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select d.recId, d.itemType, d.invoiceNo, d.invoiceNo, d.amount, d.allocated, d.dateOfService, d.dateDue, d.reference, d.saleStatus,
        d.itemNo || ' - ' || to_char(d.dateOfService, 'DD/MM/YYYY') || ' - ' || to_char(d.amount, 'FM999G999G999G990D00')
    from v_SalesDocument d
    where d.surfaceItemId = sp_GetSalesQuotesToAllocate.SurfaceItemID
      and d.itemType = 'QT' and d.isDraft = 0 and d.statusId <> 4
      and (coalesce(sp_GetSalesQuotesToAllocate.includeAllocated, 0) = 1 or d.allocated < d.amount)
    order by d.dateOfService, d.invoiceNo;
$$ language sql stable;

create or replace function sp_GetSalesQuotesToAllocate(SurfaceItemID text, includeAllocated integer)
returns table (recId integer, itemType text, invoiceNo integer, quoteNo integer, amount numeric, allocated numeric,
               dateOfService timestamp, dateDue timestamp, reference text, saleStatus text, display text) as $$
    select * from sp_GetSalesQuotesToAllocate(nullif(trim($1), '')::integer, $2);
$$ language sql stable;

-- The contact's final receipts (value receiptNo, text Display), with what of each is still unallocated.
create or replace function sp_GetSalesReceipts(SurfaceItemID integer)
returns table (recId integer, itemType text, receiptNo integer, amount numeric, allocated numeric, due numeric,
               dateOfService timestamp, reference text, saleStatus text, display text) as $$
    select d.recId, d.itemType, d.receiptNo, d.amount, d.allocated, d.Due, d.dateOfService, d.reference, d.saleStatus,
        d.itemNo || ' - ' || to_char(d.dateOfService, 'DD/MM/YYYY') || ' - ' || to_char(-d.amount, 'FM999G999G999G990D00')
    from v_SalesDocument d
    where d.surfaceItemId = sp_GetSalesReceipts.SurfaceItemID
      and d.itemType = 'PM' and d.isDraft = 0
    order by d.dateOfService, d.receiptNo;
$$ language sql stable;

-- ---- surface ----
-- Surface apps. A child surface (a surface shown inside an item of another surface) lists the items
-- whose "ParentSurfaceItemId" field holds the parent item's recId. The rows are its field data, a
-- row per item and field as in pal_SurfaceFieldData, with the item's isActive flag (drafts are 0);
-- the surface control turns them into its grid (xData.PivotSurfaceData). Deleted items are left out.
create or replace function sp_GetChildSurfaceData(SurfaceID integer, ParentSurfaceItemId integer)
returns table (
    recId integer,
    surfaceFieldID integer,
    surfaceFieldLookupID integer,
    surfaceFieldValueBool smallint,
    surfaceFieldValueChar text,
    surfaceFieldValueDate timestamp,
    surfaceFieldValueDecimal numeric(18,4),
    surfaceFieldValueNum integer,
    surfaceItemId integer,
    isActive smallint
) as $$
    select d.recId, d.surfaceFieldID, d.surfaceFieldLookupID, d.surfaceFieldValueBool, d.surfaceFieldValueChar,
           d.surfaceFieldValueDate, d.surfaceFieldValueDecimal, d.surfaceFieldValueNum, i.recId, coalesce(i.isActive, 0)::smallint
    from pal_SurfaceItem i
    join pal_SurfaceFieldData d on d.surfaceItemId = i.recId
    where i.surfaceId = sp_GetChildSurfaceData.SurfaceID
      and coalesce(i.isDeleted, 0) = 0
      and exists (select 1
                  from pal_SurfaceFieldData p
                  join pal_SurfaceField f on f.recId = p.surfaceFieldID
                  where p.surfaceItemId = i.recId
                    and f.surfaceId = i.surfaceId
                    and f.surfaceFieldName = 'ParentSurfaceItemId'
                    and p.surfaceFieldValueNum = sp_GetChildSurfaceData.ParentSurfaceItemId)
    order by i.recId, d.recId;
$$ language sql stable;

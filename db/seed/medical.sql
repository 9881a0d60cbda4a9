-- Medical: symptom types (recId = pNums.PatientType), the conditions of the health history by
-- pNums.ConditionType (1 Specified, 2 PastCurrent, 3 Social), symptoms, a medical scheme and a
-- tariff plan.
insert into pal_MedicalSymptomType (recId, symptomType) values
    (1, 'Child'),
    (2, 'Adult');
do $$ begin perform setval(pg_get_serial_sequence('pal_medicalsymptomtype', 'recid'), (select max(recId) from pal_MedicalSymptomType)); end $$;

insert into pal_MedicalSymptom (isActive, symptom, symptomType) values
    (1, 'Fever', 1),
    (1, 'Cough', 1),
    (1, 'Ear ache', 1),
    (1, 'Headache', 2),
    (1, 'Back pain', 2);

insert into pal_MedicalCondition (condition, conditionType, isActive, sequence) values
    ('Asthma', 1, 1, 1),
    ('Diabetes', 1, 1, 2),
    ('High blood pressure', 1, 1, 3),
    ('Heart disease', 1, 1, 4),
    ('Depression', 2, 1, 1),
    ('Back injury', 2, 1, 2),
    ('Smoking', 3, 1, 1),
    ('Alcohol', 3, 1, 2),
    ('Exercise', 3, 1, 3);

insert into pal_MedicalScheme (msDestinationCode, name, code) values
    ('DC001', 'General Medical Scheme', 'GMS');

insert into pal_TariffPlan (code, name) values
    ('STD', 'Standard');

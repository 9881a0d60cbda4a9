-- Shop and content: a product category with two products (one featured), the picture type the
-- content pictures use (recId = pNums.PictureType), and a content row shown on the first canvas
-- through a CONTENT (pNums.Module.CONTENT = 2) entry of its meta data.
insert into pal_PictureType (recId, type) values
    (1, 'content');
do $$ begin perform setval(pg_get_serial_sequence('pal_picturetype', 'recid'), (select max(recId) from pal_PictureType)); end $$;

insert into pal_ProductCategory (category, name, isActive, parentId, sequence) values
    ('Gift Vouchers', 'vouchers', 1, 0, 1);

insert into pal_Product (productCategoryId, name, description, fileName, price, isActive, isFeatured)
select recId, 'Voucher 100', 'A gift voucher to the value of 100.', 'voucher100.png', 100, 1, 1
from pal_ProductCategory where name = 'vouchers';
insert into pal_Product (productCategoryId, name, description, fileName, price, isActive, isFeatured)
select recId, 'Voucher 250', 'A gift voucher to the value of 250.', 'voucher250.png', 250, 1, 0
from pal_ProductCategory where name = 'vouchers';

insert into pal_Content (contentHTML, title, isActive, sequence) values
    ('<h2>Welcome</h2><p>Find us at <a href="{WebAddress}/home">{WebAddress}</a>.</p>', 'Welcome', 1, 1);

insert into pal_CanvasMetaData (canvasId, entityId, moduleId, isActive, sequence)
select c.recId, (select max(recId) from pal_Content where title = 'Welcome'), 2, 1, 1
from pal_Canvas c
where not exists (select 1 from pal_CanvasMetaData m where m.canvasId = c.recId and m.moduleId = 2)
order by c.recId
limit 1;

-- The cart's quote request mails, found by "quote" in their name: pNums.TemplateType.User (2) goes
-- to the office, pNums.TemplateType.Custom (3) to the customer. {orderItems} is the table of the
-- order's lines; the other codes are fields of the user and the order.
insert into pal_Template (templateName, templateTypeId, templateContent) values
    ('Quote Request', 2,
     '<p>Quote request {orderRef} from {name} {surname} ({email}, {tel}):</p>{orderItems}<p>Total: {orderTotal}</p>'),
    ('Quote Request Received', 3,
     '<p>Dear {name},</p><p>Thank you for your quote request {orderRef}. We will be in touch shortly.</p>{orderItems}<p>Total: {orderTotal}</p>');
